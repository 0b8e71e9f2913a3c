using System.Text;
using Xunit;

public class ChecksumTests
{
    [Fact]
    public void Crc32MatchesTheReflectedPolynomialCheckValue()
    {
        var crc = new Crc32Calculator();
        Assert.Equal(0xCBF43926u, crc.ComputeHash(Encoding.ASCII.GetBytes("123456789")));
        Assert.Equal(0u, crc.ComputeHash(new byte[0]));
        Assert.Equal(new byte[] { 0x26, 0x39, 0xF4, 0xCB }, crc.ComputeHashBytes(Encoding.ASCII.GetBytes("123456789")));
    }
}
