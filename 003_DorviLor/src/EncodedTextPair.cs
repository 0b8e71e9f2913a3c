/*
 * Carries two strings as UTF-8 byte arrays in a request packet, writing them as two blobs in a
 * fixed order and reading them back in that same order. The size is the base size plus four bytes
 * per blob plus the two array lengths.
 */
using System.Security.Cryptography;

internal sealed class EncodedTextPair : IRequest
{
    private byte[] firstBytes;

    private byte[] secondBytes;

    public EncodedTextPair()
    {
        adnp(true);
    }

    public EncodedTextPair(string first, string second)
        : this()
    {
        firstBytes = PacketBase.Utf8Encoding.GetBytes(first);
        secondBytes = PacketBase.Utf8Encoding.GetBytes(second);
    }

    public override string GetDisplayName()
    {
        return ObfuscatedStringCache.GetString(667331103);
    }

    public string GetFirstText()
    {
        // Both getters decode whichever arrays were set last, either by the two-string constructor
        // or by OnDeserialize.
        return PacketBase.Utf8Encoding.GetString(firstBytes, 0, firstBytes.Length);
    }

    public string GetSecondText()
    {
        return PacketBase.Utf8Encoding.GetString(secondBytes, 0, secondBytes.Length);
    }

    protected override int ComputeSize()
    {
        return base.ComputeSize() + 4 + firstBytes.Length + 4 + secondBytes.Length;
    }

    protected override void OnDeserialize()
    {
        base.OnDeserialize();
        firstBytes = ReadBlob();
        secondBytes = ReadBlob();
    }

    protected override void OnSerialize()
    {
        base.OnSerialize();
        WriteBlob(firstBytes);
        WriteBlob(secondBytes);
    }
}
