/*
 * Resolves integer ids to strings stored in an embedded manifest resource and caches the results
 * in a ConcurrentDictionary. The type initializer inspects the stack frame that first touched the
 * class and sets callerFlags and seed. The first Decode opens the resource under a lock on cache,
 * reads its header, takes the assembly's public key token and computes streamKey. Each id then
 * becomes a stream position whose record gives an optional key, a length word with flag bits and
 * the body. The body is unscrambled, XORed with the token, optionally decompressed and widened to
 * characters. When the cache reaches a fixed size, the stream is closed.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static partial class ResourceStrings
{
	/// <summary>
	/// Set once by the type initializer. Unless TrustedCaller is among these flags, Decode forces
	/// integrity to a fixed value.
	/// </summary>
	private static ResolverFlags callerFlags;

	/// <summary>
	/// Null until the first Decode, and null again after the stream is closed.
	/// </summary>
	private static ChunkReader reader;

	/// <summary>
	/// Non-null when the resource header carries one key for all records; otherwise each record may
	/// carry its own key.
	/// </summary>
	private static byte[] sharedKey;

	/// <summary>
	/// Accumulated by the type initializer, then read and zeroed by ComputeStreamKey.
	/// </summary>
	private static int seed;

	private static int integrity;

	private static byte[] publicKeyToken;

	private static ConcurrentDictionary<int, string> cache;

	/// <summary>
	/// Read only when no shared key exists; -1 means each record starts with its own key length.
	/// </summary>
	private static short keyLength;

	/// <summary>
	/// Kept from the first setup so that later calls reuse it instead of recomputing it. Also XORed
	/// into per-record key bytes.
	/// </summary>
	private static int streamKey;

	[MethodImpl(MethodImplOptions.NoInlining)]
	static ResourceStrings()
	{
		int mixA = -916524719;
		int mixB = mixA + -433909338;
		cache = new ConcurrentDictionary<int, string>();
		// Skips two frames to reach the code that triggered initialisation. If no frame exists
		// there, falls back to a full trace starting at frame 1.
		var trace = new StackTrace(2, false);
		int frameIndex = 0;
		StackFrame frame = trace.GetFrame(frameIndex);
		if (frame == null)
		{
			trace = new StackTrace();
			frameIndex = 1;
			frame = trace.GetFrame(frameIndex);
		}

		int value = (-(-285621630 ^ mixA ^ mixB) - 3) ^ (-(-748112961 + mixA - mixB) - 3);
		MethodBase method = frame?.GetMethod();
		if (frame != null)
		{
			value ^= -(-1952779354 ^ mixA ^ mixB);
		}

		Type callerType = method?.DeclaringType;
		// Each branch sets one flag and mixes a different constant into value. A
		// RuntimeMethodHandle frame sets ReflectionCaller, a frame without a declaring type defers
		// to IsTrustedStack, and any other type sets TrustedCaller.
		if (callerType == typeof(RuntimeMethodHandle))
		{
			callerFlags |= ResolverFlags.ReflectionCaller;
			value ^= mixA + -2028007713 + mixB;
		}
		else if (callerType == null)
		{
			if (IsTrustedStack(trace, frameIndex))
			{
				value ^= 1 - ((mixA ^ 1725912133) - mixB);
				callerFlags |= ResolverFlags.TrustedCaller;
			}
			else
			{
				callerFlags |= ResolverFlags.UnknownCaller;
				value ^= 1 - (433872293 - mixA + mixB);
			}
		}
		else
		{
			callerFlags |= ResolverFlags.TrustedCaller;
			value ^= -((1725912128 ^ mixA) - mixB) - 2;
		}

		seed += value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string Resolve(int id)
	{
		string value;
		if (cache.TryGetValue(id, out value))
		{
			return value;
		}

		return Decode(id, true);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static string Decode(int id, bool cacheResult)
	{
		int mixA = -707278918;
		int mixB = -1013562360 - mixA;
		string result = null;
		byte[] key = null;
		byte[] data = null;
		byte[] token = null;
		int header = 0;
		int length = 0;
		int expected = 0;
		int check = 0;
		int offset = 0;

		// Loops because a record can redirect to another id. After each redirect the cache is
		// checked outside the lock before the next read. Only a data record leaves the loop, with
		// its bytes in hand.
		while (true)
		{
			// The lock serialises the shared reader and its stream position; the dictionary itself
			// is read without it.
			lock (cache)
			{
				int runKey;
				if (reader == null)
				{
					Assembly executing = Assembly.GetExecutingAssembly();
					Stream resource = OpenResource(executing, mixA, mixB);
					var trace = new StackTrace(2, false);
					integrity ^= ((mixA + 400989518) ^ mixB) | 2;
					int frameIndex = 0;
					StackFrame frame = trace.GetFrame(frameIndex);
					if (frame == null)
					{
						trace = new StackTrace();
						frameIndex = 1;
						frame = trace.GetFrame(frameIndex);
					}

					MethodBase method = frame?.GetMethod();
					integrity ^= -1013562232 - mixA - mixB;
					Type callerType = method?.DeclaringType;
					if (frame == null)
					{
						integrity ^= (-946660385 ^ mixA) + mixB;
					}

					bool suspicious = callerType == typeof(RuntimeMethodHandle);
					integrity ^= -1013562200 - mixA - mixB;
					if (!suspicious && callerType == null)
					{
						suspicious = !IsTrustedStack(trace, frameIndex);
						if (suspicious)
						{
							integrity ^= mixA ^ 946529127 ^ mixB;
						}
					}

					if (suspicious)
					{
						integrity ^= 32;
					}

					integrity ^= (-1013555858 - mixA - mixB) | 1;
					reader = new ChunkReader(resource);
					// The header starts with a masked 16-bit value. Zero means a masked key length
					// follows; any other value is the byte count of one shared key.
					short sharedLength = (short)(reader.ReadInt16() ^ -18112);
					if (sharedLength == 0)
					{
						keyLength = (short)(reader.ReadInt16() ^ -3181);
					}
					else
					{
						sharedKey = reader.ReadBytes(sharedLength);
					}

					publicKeyToken = GetPublicKeyToken(GetAssemblyName(executing));
					runKey = ComputeStreamKey(mixA, mixB);
					streamKey = runKey;
					integrity = (integrity & ((-1206301962 - mixA) ^ mixB)) ^ ((946426216 ^ mixA) - mixB);
					// Without TrustedCaller, integrity is overwritten, which affects the check
					// below and the later offset comparisons.
					if ((callerFlags & ResolverFlags.TrustedCaller) == 0)
					{
						integrity = (-1013538898 - mixA) ^ mixB;
					}
				}
				else
				{
					runKey = streamKey;
				}

				// At this integrity value, a fixed three-character string is returned without
				// reading or caching any record.
				if (integrity == 401039438 + mixA - mixB)
				{
					return new string(new[] { (char)(-400995388 - mixA + mixB), '0', (char)((mixA + 400995420) ^ mixB) });
				}

				// The record's absolute stream position is the id XORed with two constants and
				// runKey.
				int position = id ^ ((mixA ^ 1197037095) + mixB) ^ runKey;
				position ^= 163849153 - mixA - mixB;
				reader.GetStream().Position = position;
				if (sharedKey != null)
				{
					key = sharedKey;
				}
				else
				{
					// With keyLength -1, each record begins with its own key length, masked by its
					// position as well; a length of zero means no key.
					short keySize = keyLength == -1
						? (short)(reader.ReadInt16() ^ (mixA ^ 946439430 ^ mixB) ^ position)
						: keyLength;
					if (keySize == 0)
					{
						key = null;
					}
					else
					{
						key = reader.ReadBytes(keySize);
						for (int i = 0; i != key.Length; i++)
						{
							// Each key byte is XORed with one byte of streamKey, low byte first,
							// repeating every four: key[5] uses bits 8 to 15.
							key[i] ^= (byte)(streamKey >> ((i & 3) << 3));
						}
					}
				}

				length = reader.ReadInt32() ^ position ^ (-(-1801230273 + mixA - mixB) - 3) ^ runKey;
				// One unmasked length value marks a redirect record instead of data.
				if (length == ((mixA ^ -946453494) | mixB))
				{
					byte[] target = reader.ReadBytes(4);
					id = (-1725601694 + mixA) ^ mixB ^ runKey;
					// The new id's bytes run from lowest to highest as target[2], target[0],
					// target[3], target[1]; the result is then XORed with a negated run-specific
					// value.
					id = (target[2] | target[3] << 16 | target[0] << 8 | target[1] << 24) ^ -id;
				}
				else
				{
					// offset == expected - 12 holds exactly when integrity equals expected; later
					// steps test this.
					expected = (mixA ^ -947008638) + mixB;
					check = integrity;
					offset = check - 12;
					// header keeps the whole unmasked word for its flag bits, and the mask below
					// leaves only the byte count.
					header = length;
					length &= -745126905 - mixA - mixB;
					data = reader.ReadBytes(length);
					token = publicKeyToken;
					break;
				}
			}

			if (cache.TryGetValue(id, out result))
			{
				return result;
			}
		}

		// Three bits of the length word select one-byte characters, a compressed body, and
		// bypassing the cache.
		bool isSingleByte = (header & ((-135875436 + mixA) ^ mixB)) != 0;
		bool isCompressed = (header & ((mixA ^ -1201030156) - mixB)) != 0;
		bool skipCache = (header & ((-672746348 + mixA) ^ mixB)) != 0;
		// The keyed layer is removed first; the token layer below comes off second.
		Unscramble(data, key, mixA, mixB);
		if ((token != null) == (expected == check))
		{
			for (int i = 0; i < length; i++)
			{
				// Token byte i mod 8 is rotated left by 3 bits: 0x81 becomes 0x0C.
				byte mask = token[7 & i];
				mask = (byte)(mask << 3 | mask >> 5);
				data[i] = (byte)(data[i] ^ mask);
			}
		}

		byte[] plain;
		int plainLength;
		if (!isCompressed)
		{
			plain = data;
			plainLength = length;
		}
		else
		{
			// A compressed body starts with its plain length in four bytes ordered 1, 0, 3, 2 from
			// high to low; the packed data starts at index 4.
			plainLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
			plain = new byte[plainLength];
			Decompress(data, 4, plain);
		}

		// The one-byte path also needs the integrity match; otherwise the bytes are paired into
		// little-endian UTF-16 units, so 0x41, 0x00 gives 'A'.
		if (isSingleByte && offset == expected - 12)
		{
			var chars = new char[plainLength];
			for (int i = 0; i < plainLength; i++)
			{
				chars[i] = (char)plain[i];
			}

			result = new string(chars);
		}
		else
		{
			var chars = new char[plainLength / 2];
			int charIndex = 0;
			for (int i = 0; i < plainLength; i += 2)
			{
				chars[charIndex++] = (char)(plain[i] | plain[i + 1] << 8);
			}

			result = new string(chars);
		}

		offset += (((mixA + 400995447) ^ mixB) + (offset & 3)) << 5;
		// When integrity matched, both sides are equal and the text stands; otherwise it is
		// replaced by a number formatted from id, length and offset.
		if (offset != expected - 12 + ((-1013562233 - mixA - mixB + ((expected - 12) & 3)) << 5))
		{
			int number = (id + length) ^ (mixA + 1014498928 + mixB) ^ (offset & (-1013561067 - mixA - mixB));
			result = number.ToString(new string((char)(byte)((mixA + 400995420) ^ mixB), 1));
		}

		if (!skipCache && cacheResult)
		{
			// Interning makes repeated ids share one instance. At a fixed cache size, the stream
			// and key material are released under the same lock that readers use.
			result = string.Intern(result);
			cache[id] = result;
			if (cache.Count == (mixA ^ -946449497) + mixB)
			{
				lock (cache)
				{
					// Rechecked under the lock, since another thread may already have closed the
					// reader.
					if (reader != null)
					{
						reader.CloseStream();
						reader = null;
						sharedKey = null;
						publicKeyToken = null;
					}
				}
			}
		}

		return result;
	}

	/// <summary>
	/// The resource name is built from three ints, each giving four characters in the shift order
	/// listed.
	/// </summary>
	private static Stream OpenResource(Assembly assembly, int mixA, int mixB)
	{
		integrity |= 946940278 ^ mixA ^ mixB;
		var name = new StringBuilder();
		AppendChars(name, 1900809986 + mixA - mixB, 16, 24, 8, 0);
		AppendChars(name, 474713783 - mixA + mixB, 8, 16, 24, 0);
		AppendChars(name, (mixA ^ -2133035483) - mixB, 8, 24, 16, 0);
		return assembly.GetManifestResourceStream(name.ToString());
	}

	private static void AppendChars(StringBuilder builder, int value, params int[] shifts)
	{
		// Each shift takes one byte of value as a char: 24, 16, 8, 0 emits the bytes from high to
		// low.
		foreach (int shift in shifts)
		{
			builder.Append((char)(byte)(value >> shift));
		}
	}

	/// <summary>
	/// Combines seed, Clock.nss() and constants, then stirs counter with each value the cursor
	/// returns while its loop condition holds. Zeroing seed means its contribution is used only
	/// once.
	/// </summary>
	private static int ComputeStreamKey(int mixA, int mixB)
	{
		int runKey = seed;
		seed = 0;
		runKey ^= (int)(uint)Clock.nss();
		runKey ^= -1739317893 + mixA + mixB;
		int counter = ((126332673 - mixA) ^ mixB) ^ runKey;
		int step = (946453369 ^ mixA) - mixB;
		var source = new CounterSource((-400995478 - mixA) | mixB);
		source.hin = counter;
		Cursor<int> cursor = ((Sequence<int>)source).GetEnumerator();
		try
		{
			while (cursor.__n0b938e3299f0edfcedc4f57b())
			{
				int value = cursor.__n27e8d670aabe7fcbc8a4c62c();
				counter ^= value - step;
				step -= (3 + counter) >> 8;
			}
		}
		finally
		{
			// The cursor member is called even if the loop throws.
			if (cursor != null)
			{
				cursor.__n7fb0abb02bf65a95989a8466();
			}
		}

		// % keeps the sign of the wrapped product, so mixed can be negative.
		int mixed = ((-946446363 ^ mixA) + mixB) * counter % (-985820683 - mixA - mixB);
		runKey ^= (mixA ^ 946033350 ^ mixB) + 306;
		runKey ^= -1564188836;
		runKey += mixed;
		return runKey;
	}

	/// <summary>
	/// Each data byte is XORed with key[1], with the previous input byte plus 3, and with a mask
	/// byte. A state advanced every second byte supplies two mask bytes, low first. key needs at
	/// least three bytes.
	/// </summary>
	private static void Unscramble(byte[] data, byte[] key, int mixA, int mixB)
	{
		byte salt = key[1];
		int count = data.Length;
		// With 5 data bytes and key[1] = 0x10, previous starts at 0x10 ^ 0x17 = 0x07.
		byte previous = (byte)((count + 11) ^ (salt + 7));
		uint state = (key[0] | (uint)key[2] << 8) + ((uint)previous << 3);
		ushort bits = 0;
		for (int i = 0; i < count; i++)
		{
			if ((i & 1) == 0)
			{
				state = (state * (uint)((mixA ^ 940967921) - mixB)) + (uint)(-398464465 - mixA + mixB);
				bits = (ushort)(state >> 16);
			}

			byte mask = (byte)bits;
			bits >>= 8;
			byte current = data[i];
			data[i] = (byte)(current ^ salt ^ (previous + 3) ^ mask);
			previous = current;
		}
	}

	private static AssemblyName GetAssemblyName(Assembly assembly)
	{
		try
		{
			return assembly.GetName();
		}
		catch
		{
			// Falls back to parsing FullName if GetName throws.
			return new AssemblyName(assembly.FullName);
		}
	}

	private static byte[] GetPublicKeyToken(AssemblyName name)
	{
		byte[] token = name.GetPublicKeyToken();
		if (token != null && token.Length == 0)
		{
			token = null;
		}

		return token;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool IsTrustedStack(StackTrace trace, int index)
	{
		index++;
		StackFrame frame = trace.GetFrame(index);
		Assembly assembly = frame?.GetMethod()?.DeclaringType?.Assembly;
		if (assembly != null)
		{
			AssemblyName name = GetAssemblyName(assembly);
			byte[] token = GetPublicKeyToken(name);
			if (token != null && token.Length == 8 && token[0] == 183 && token[7] == 137)
			{
				return true;
			}
		}

		do
		{
			frame = trace.GetFrame(++index);
			if (frame == null)
			{
				return false;
			}

			assembly = frame.GetMethod()?.DeclaringType?.Assembly;
		}
		while (assembly == null || assembly != typeof(ResourceStrings).Assembly);
		return true;
	}

	/// <summary>
	/// Each control byte gives eight flags, lowest bit first. A set flag reads two bytes as a
	/// back-reference: 0x0C, 0x05 gives count (0x0C &gt;&gt; 2) + 3 = 6 and distance 5. A clear
	/// flag copies one literal. The copy is byte by byte, so a distance shorter than count repeats
	/// recent output.
	/// </summary>
	private static void Decompress(byte[] source, int sourceIndex, byte[] target)
	{
		int targetIndex = 0;
		int copyFrom;
		int bit;
		int control = 0;
		// Starting at 128 makes the first shift reach 256 and load a control byte.
		bit = 128;
		int targetLength = target.Length;
		while (targetIndex < targetLength)
		{
			if ((bit <<= 1) == 256)
			{
				bit = 1;
				control = source[sourceIndex++];
			}

			if ((control & bit) != 0)
			{
				int count = (source[sourceIndex] >> 2) + 3;
				int distance = (source[sourceIndex] << 8 | source[sourceIndex + 1]) & 1023;
				sourceIndex += 2;
				copyFrom = targetIndex - distance;
				if (copyFrom < 0)
				{
					// A reference before the start of target ends decoding and leaves the
					// remaining bytes zero.
					return;
				}

				while (--count >= 0 && targetIndex < targetLength)
				{
					target[targetIndex++] = target[copyFrom++];
				}
			}
			else
			{
				target[targetIndex++] = source[sourceIndex++];
			}
		}
	}

	/// <summary>
	/// Reads little-endian integers and byte runs from the resource stream, using a 4-byte scratch
	/// buffer.
	/// </summary>
	private sealed class ChunkReader
	{
		private Stream stream;

		private byte[] buffer;

		public ChunkReader(Stream input)
		{
			stream = input;
			buffer = new byte[4];
		}

		public Stream GetStream()
		{
			return stream;
		}

		public short ReadInt16()
		{
			Fill(2);
			return (short)(buffer[0] | buffer[1] << 8);
		}

		public int ReadInt32()
		{
			Fill(4);
			return buffer[0] | buffer[1] << 8 | buffer[2] << 16 | buffer[3] << 24;
		}

		private static void ThrowEndOfStream()
		{
			throw new EndOfStreamException();
		}

		/// <summary>
		/// Throws EndOfStreamException if the stream ends early; count must not exceed the 4-byte
		/// buffer.
		/// </summary>
		private void Fill(int count)
		{
			int offset = 0;
			int read = 0;
			if (count == 1)
			{
				read = stream.ReadByte();
				if (read == -1)
				{
					ThrowEndOfStream();
				}

				buffer[0] = (byte)read;
				return;
			}

			do
			{
				read = stream.Read(buffer, offset, count - offset);
				if (read == 0)
				{
					ThrowEndOfStream();
				}

				offset += read;
			}
			while (offset < count);
		}

		/// <summary>
		/// Once closed, the reader cannot be reused; Decode drops its reference at the same time.
		/// </summary>
		public void CloseStream()
		{
			Stream current = stream;
			stream = null;
			current?.Close();
			buffer = null;
		}

		/// <summary>
		/// A short stream is not an error here: the result is trimmed to the bytes actually read. A
		/// negative count throws.
		/// </summary>
		public byte[] ReadBytes(int count)
		{
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException();
			}

			byte[] result = new byte[count];
			int total = 0;
			do
			{
				int read = stream.Read(result, total, count);
				if (read == 0)
				{
					break;
				}

				total += read;
				count -= read;
			}
			while (count > 0);
			if (total != result.Length)
			{
				byte[] trimmed = new byte[total];
				Buffer.BlockCopy(result, 0, trimmed, 0, total);
				result = trimmed;
			}

			return result;
		}
	}
}
