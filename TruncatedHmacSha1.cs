/*
 * An HMAC-SHA1 whose HashSize and final output follow a chosen bit length, which defaults to the
 * full 160 bits.
 */
using System.Security.Cryptography;internal sealed class TruncatedHmacSha1 : HMACSHA1
{
	private readonly int hashSize;

	public TruncatedHmacSha1(byte[] key)
		: base(key)
	{
		hashSize = base.HashSize;
	}

	public TruncatedHmacSha1(byte[] key, int hashSizeBits)
		: base(key)
	{
		hashSize = hashSizeBits;
	}

	public override int HashSize
	{
		get
		{
			return hashSize;
		}
	}

	protected override byte[] HashFinal()
	{
		// With 80 bits, the first 10 bytes of the full 20-byte HMAC are kept.
		return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(base.HashFinal(), HashSize / 8));
	}
}
