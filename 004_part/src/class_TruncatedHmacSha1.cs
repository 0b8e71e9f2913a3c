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
		// With 80 bits, ety receives the full 20-byte HMAC and the number 10.
		return ArgumentValidator.ety(base.HashFinal(), HashSize / 8);
	}
}
