/*
 * HMAC-SHA384 whose output is cut to a chosen number of bits. HashSize reports that number, and
 * HashFinal passes the full result to Truncate with HashSize/8 bytes, so a size of 192 gives 24
 * bytes.
 */
using System.Security.Cryptography;

internal sealed class TruncatedHmacSha384 : HMACSHA384
{
	private readonly int hashSize;

	public TruncatedHmacSha384(byte[] key) : base(key)
	{
		this.hashSize = base.HashSize;
	}

	public TruncatedHmacSha384(byte[] key, int hashSize) : base(key)
	{
		this.hashSize = hashSize;
	}

	public override int HashSize
	{
		get
		{
			return this.hashSize;
		}
	}

	protected override byte[] HashFinal()
	{
		return BlobConverter.Truncate(base.HashFinal(), this.HashSize / 8);
	}
}
