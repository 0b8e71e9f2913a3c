/// <summary>
/// Base class for binary message framing. Serialize and Deserialize point the shared stream field
/// at a ByteStream, then call the subclass hook OnSerialize or OnDeserialize. The hook reads or
/// writes its fields in order through the protected helpers. Those helpers only work while stream
/// is set, so they belong inside the hooks or in code they call. Reads are sequential from the
/// stream's current position. Integers go through ByteHelper or ByteStream, and strings and blobs
/// use ByteStream's own forms.
/// </summary>
internal abstract class PacketBase
{
	/// <summary>
	/// Set by WriteTo or Load and left pointing at the last buffer used; every read and write
	/// helper goes through it.
	/// </summary>
	private ByteStream stream;

	internal static readonly System.Text.Encoding AsciiEncoding = System.Text.Encoding.ASCII;

	internal static readonly System.Text.Encoding Utf8Encoding = System.Text.Encoding.UTF8;

	protected PacketBase()
	{
	}

	protected abstract void OnDeserialize();

	protected abstract void OnSerialize();

	protected ByteStream GetStream()
	{
		return stream;
	}

	protected bool IsAtEnd()
	{
		return stream.Position >= stream.Length;
	}

	protected virtual int ComputeSize()
	{
		return 0;
	}

	public byte[] Serialize()
	{
		// The size estimate only chooses the ByteStream constructor argument; -1 stands for an
		// unknown size and falls back to 64.
		int num = ComputeSize();
		ByteStream byteStream = new ByteStream((num != -1) ? num : 64);
		WriteTo(byteStream);
		return byteStream.ToArray();
	}

	protected virtual void WriteTo(ByteStream target)
	{
		// Virtual so a subclass can wrap the hook call, as TypedPacket does to add its length
		// prefix.
		stream = target;
		OnSerialize();
	}

	public void Deserialize(byte[] value)
	{
		if (value == null)
		{
			throw new System.ArgumentNullException(ObfuscatedStringCache.GetString(667327113));
		}
		Load(value, 0, value.Length);
	}

	public void Deserialize(byte[] value, int startIndex, int length)
	{
		if (value == null)
		{
			throw new System.ArgumentNullException(ObfuscatedStringCache.GetString(667327132));
		}
		Load(value, startIndex, length);
	}

	private void Load(byte[] value, int startIndex, int length)
	{
		// Replaces any earlier stream, so each Deserialize call parses the given range from its
		// start.
		stream = new ByteStream(value, startIndex, length);
		OnDeserialize();
	}

	protected byte[] ReadRemaining()
	{
		// Takes everything from the current position to Length, so it suits a trailing field of
		// unknown size.
		int num = (int)(stream.Length - stream.Position);
		byte[] array = new byte[num];
		stream.Read(array, 0, num);
		return array;
	}

	protected byte[] ReadBytes(int length)
	{
		byte[] array = new byte[length];
		// A short read throws, so truncated input fails instead of returning an array with
		// unfilled zero bytes.
		if (stream.Read(array, 0, length) < length)
		{
			throw new System.ArgumentOutOfRangeException(ObfuscatedStringCache.GetString(667327143));
		}
		return array;
	}

	protected byte ReadByte()
	{
		int num = stream.ReadByte();
		// ReadByte gives -1 at the end of the stream, and that is turned into an exception.
		if (num == -1)
		{
			throw new System.InvalidOperationException(ObfuscatedStringCache.GetString(667327146));
		}
		return (byte)num;
	}

	protected bool ReadBool()
	{
		// Any nonzero byte reads as true, not only 1.
		return ReadByte() != 0;
	}

	protected ushort ReadUInt16()
	{
		return ByteHelper.ToUInt16(ReadBytes(2));
	}

	protected uint ReadUInt32()
	{
		return ByteHelper.ToUInt32(ReadBytes(4));
	}

	protected ulong ReadUInt64()
	{
		return ByteHelper.ToUInt64(ReadBytes(8));
	}

	protected string ReadString(System.Text.Encoding encoding)
	{
		return stream.ReadString(encoding);
	}

	protected byte[] ReadBlob()
	{
		return stream.ReadBlob();
	}

	protected string[] ReadNameList()
	{
		// An empty string still yields one empty element, because String.Split returns the whole
		// input when there is no separator.
		return ReadString(AsciiEncoding).Split(',');
	}

	protected System.Collections.Generic.IDictionary<string, string> ReadDictionary()
	{
		System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
		// Pairs are read until the stream ends, so a dictionary must be the packet's last field; a
		// repeated key makes Dictionary.Add throw ArgumentException.
		while (!IsAtEnd())
		{
			string key = ReadString(AsciiEncoding);
			string value = ReadString(AsciiEncoding);
			dictionary.Add(key, value);
		}
		return dictionary;
	}

	protected void Write(byte[] value)
	{
		stream.WriteBytes(value);
	}

	protected void Write(byte[] value, int offset, int length)
	{
		stream.Write(value, offset, length);
	}

	protected void Write(byte value)
	{
		stream.WriteByte(value);
	}

	protected void Write(bool value)
	{
		// Written as a single byte, 1 or 0, which ReadBool reads back.
		Write(value ? ((byte)1) : ((byte)0));
	}

	protected void Write(uint value)
	{
		stream.WriteUInt32(value);
	}

	protected void Write(ulong value)
	{
		stream.WriteUInt64(value);
	}

	protected void Write(string value)
	{
		// Plain strings default to UTF-8, while name lists and dictionaries are written as ASCII.
		Write(value, Utf8Encoding);
	}

	protected void Write(string value, System.Text.Encoding encoding)
	{
		stream.WriteString(value, encoding);
	}

	protected void WriteBlob(byte[] data)
	{
		stream.WriteBlob(data);
	}

	protected void WriteBlobRange(byte[] value, int offset, int length)
	{
		stream.WriteBlob(value, offset, length);
	}

	protected void Write(BigNumber mpint)
	{
		stream.WriteBigNumber(mpint);
	}

	protected void Write(string[] value)
	{
		Write(string.Join(ObfuscatedStringCache.GetString(667406277), value), AsciiEncoding);
	}

	protected void Write(System.Collections.Generic.IDictionary<string, string> value)
	{
		// Keys and values alternate with no count in front, which is why ReadDictionary has to
		// read to the end.
		foreach (System.Collections.Generic.KeyValuePair<string, string> item in value)
		{
			Write(item.Key, AsciiEncoding);
			Write(item.Value, AsciiEncoding);
		}
	}
}
