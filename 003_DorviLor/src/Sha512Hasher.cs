/// <summary>
/// Computes SHA-512 incrementally. Update feeds bytes into a 128-byte buffer and compresses each
/// full block into state. ComputeHash appends the padding and bit length, then writes the eight
/// 64-bit state words as the 64-byte digest. Length counts every byte fed, so its low 7 bits give
/// the number of bytes waiting in the buffer. ComputeHash wipes the state afterwards, so Reset must
/// run before the instance is reused, and HashOf wraps one-shot use.
/// </summary>
internal sealed class Sha512Hasher
{
	/// <summary>
	/// The single 0x80 byte that begins SHA-512 padding.
	/// </summary>
	private static readonly byte[] Padding;

	private HashState<ulong> state;

	private readonly byte[] buffer;

	/// <summary>
	/// Total bytes hashed; once ComputeHash runs it also includes the padding byte.
	/// </summary>
	private ulong length;

	public void Reset()
	{
		HashOps.Initialize(out state);
		length = 0uL;
	}

	public void Update(System.ArraySegment<byte> input)
	{
		if (input.Array == null)
		{
			throw new System.ArgumentNullException(ObfuscatedStringCache.GetString(667336012));
		}
		Update(input.Array, input.Offset, input.Count);
	}

	public void Update(byte[] input, int offset, int count)
	{
		if (input == null)
		{
			throw new System.ArgumentNullException(ObfuscatedStringCache.GetString(667304090));
		}
		if (offset < 0)
		{
			throw new System.ArgumentOutOfRangeException(ObfuscatedStringCache.GetString(667304109));
		}
		if (count < 0)
		{
			throw new System.ArgumentOutOfRangeException(ObfuscatedStringCache.GetString(667304112));
		}
		if (input.Length - offset < count)
		{
			throw new System.ArgumentException(ObfuscatedStringCache.GetString(667335967));
		}
		// Example: with 100 bytes buffered and count 50, 28 bytes complete the block, which is
		// compressed, and the other 22 are buffered from index 0.
		int num = (int)length & 0x7F;
		length += (ulong)count;
		// The limit of 2^61 - 1 bytes keeps length * 8 inside a ulong for the final bit count.
		if (length >= 2305843009213693951uL)
		{
			throw new System.InvalidOperationException(ObfuscatedStringCache.GetString(667304123));
		}
		if (num != 0)
		{
			int num2 = System.Math.Min(128 - num, count);
			System.Buffer.BlockCopy(input, offset, buffer, num, num2);
			offset += num2;
			count -= num2;
			num += num2;
			if (num == 128)
			{
				BinaryAccess.ReadBlock(out BlockState<ulong> block, buffer, 0);
				HashOps.ProcessBlock(out state, ref state, ref block);
				// The buffer is zeroed after each block because ComputeHash relies on every byte
				// after the padding byte being zero.
				ConstantTime.ClearBytes(buffer, 0, buffer.Length);
				num = 0;
			}
		}
		// Full blocks are compressed directly from the input without copying into the buffer.
		for (; count >= 128; count -= 128)
		{
			BinaryAccess.ReadBlock(out BlockState<ulong> block, input, offset);
			HashOps.ProcessBlock(out state, ref state, ref block);
			offset += 128;
		}
		if (count > 0)
		{
			System.Buffer.BlockCopy(input, offset, buffer, num, count);
		}
	}

	public void ComputeHash(System.ArraySegment<byte> digest)
	{
		if (digest.Array == null)
		{
			throw new System.ArgumentNullException(ObfuscatedStringCache.GetString(667304151));
		}
		if (digest.Count != 64)
		{
			throw new System.ArgumentException(ObfuscatedStringCache.GetString(667304162));
		}
		Update(Padding, 0, Padding.Length);
		BinaryAccess.ReadBlock(out BlockState<ulong> block, buffer, 0);
		ConstantTime.ClearBytes(buffer, 0, buffer.Length);
		// If more than 112 bytes fill the last block, the 16-byte length field has no room, so
		// that block is compressed and a zeroed block carries the length. For example, 120 bytes
		// fed leaves 121 after padding and needs the extra block.
		if (((int)length & 0x7F) > 112)
		{
			HashOps.ProcessBlock(out state, ref state, ref block);
			block = default(BlockState<ulong>);
		}
		// Length includes the padding byte, so 1 is subtracted: 3 bytes fed gives length 4 and a
		// bit length of 24.
		block.BitLength = (length - 1) * 8;
		HashOps.ProcessBlock(out state, ref state, ref block);
		BinaryAccess.WriteUInt64(digest.Array, digest.Offset, state.H0);
		BinaryAccess.WriteUInt64(digest.Array, digest.Offset + 8, state.H1);
		BinaryAccess.WriteUInt64(digest.Array, digest.Offset + 16, state.H2);
		BinaryAccess.WriteUInt64(digest.Array, digest.Offset + 24, state.H3);
		BinaryAccess.WriteUInt64(digest.Array, digest.Offset + 32, state.H4);
		BinaryAccess.WriteUInt64(digest.Array, digest.Offset + 40, state.H5);
		BinaryAccess.WriteUInt64(digest.Array, digest.Offset + 48, state.H6);
		BinaryAccess.WriteUInt64(digest.Array, digest.Offset + 56, state.H7);
		state = default(HashState<ulong>);
	}

	public byte[] ComputeHash()
	{
		byte[] array = new byte[64];
		ComputeHash(new System.ArraySegment<byte>(array));
		return array;
	}

	internal static byte[] HashOf(byte[] buffer)
	{
		return HashOf(buffer, 0, buffer.Length);
	}

	internal static byte[] HashOf(byte[] buffer, int offset, int count)
	{
		Sha512Hasher hasher = new Sha512Hasher();
		hasher.Update(buffer, offset, count);
		return hasher.ComputeHash();
	}

	public Sha512Hasher()
	{
		buffer = new byte[128];
		Reset();
	}

	static Sha512Hasher()
	{
		Padding = new byte[1] { 128 };
	}
}
