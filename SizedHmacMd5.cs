using System.Security.Cryptography;

/// <summary>
/// HMAC-MD5 that reports a chosen HashSize in bits and shapes its final digest to match that size.
/// </summary>
internal sealed class SizedHmacMd5 : HMACMD5
{
	private readonly int hashSize;

	public SizedHmacMd5(byte[] key) : base(key)
	{
		hashSize = base.HashSize;
	}

	public SizedHmacMd5(byte[] key, int size) : base(key)
	{
		hashSize = size;
	}

	public override int HashSize
	{
		get
		{
			return hashSize;
		}
	}

	/// <summary>
	/// Keeps the first HashSize / 8 bytes of the full digest. Bits beyond a multiple of 8 are
	/// dropped: a size of 84 gives 10.
	/// </summary>
	protected override byte[] HashFinal()
	{
		return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(base.HashFinal(), HashSize / 8));
	}
}
