/*
 * Three independent helpers. ByteOrderConverter packs and unpacks 16-, 32- and 64-bit unsigned
 * integers into byte arrays in big- or little-endian order, and builds its wider and array forms
 * on the 32-bit routines. Crc16Calculator builds a 256-entry lookup table once per instance from
 * the 0x1021 polynomial, then folds bytes through it starting from a chosen seed. ObjectKey is a
 * value-type pair of an object and an int that compares and hashes on both parts, so it can serve
 * as a dictionary key.
 */
using System;
using System.ComponentModel;

/// <summary>
/// Holds only static methods, and none checks bounds. A buffer shorter than offset plus the value
/// width raises IndexOutOfRangeException, and the bytes before the failing index may already have
/// been written.
/// </summary>
internal sealed class ByteOrderConverter
{
    /// <summary>
    /// Private so the class cannot be instantiated; callers use the static members.
    /// </summary>
    private ByteOrderConverter()
    {
    }

    /// <summary>
    /// Most significant byte first, so 0x1234 becomes buffer[0]=0x12 and buffer[1]=0x34. Overloads
    /// without an offset always write at index 0.
    /// </summary>
    internal static void WriteUInt16BigEndian(ushort value, byte[] buffer)
    {
        buffer[0] = (byte)(value >> 8);
        buffer[1] = (byte)value;
    }

    internal static void WriteUInt16BigEndian(ushort value, byte[] buffer, int offset)
    {
        buffer[offset] = (byte)(value >> 8);
        buffer[offset + 1] = (byte)value;
    }

    /// <summary>
    /// The arithmetic is done in int, where the shifted value fits before the cast back to ushort;
    /// {0x12,0x34} reads as 0x1234.
    /// </summary>
    internal static ushort ReadUInt16BigEndian(byte[] buffer)
    {
        return (ushort)(buffer[0] << 8 | buffer[1]);
    }

    internal static ushort ReadUInt16BigEndian(byte[] buffer, int offset)
    {
        return (ushort)(buffer[offset] << 8 | buffer[offset + 1]);
    }

    /// <summary>
    /// Allocating variant that returns a new 4-byte array, so 1 yields {0,0,0,1}.
    /// </summary>
    internal static byte[] WriteUInt32BigEndian(uint value)
    {
        byte[] buffer = new byte[4];
        WriteUInt32BigEndian(value, buffer, 0);
        return buffer;
    }

    internal static void WriteUInt32BigEndian(uint value, byte[] buffer)
    {
        buffer[0] = (byte)(value >> 24);
        buffer[1] = (byte)(value >> 16);
        buffer[2] = (byte)(value >> 8);
        buffer[3] = (byte)value;
    }

    internal static void WriteUInt32BigEndian(uint value, byte[] buffer, int offset)
    {
        buffer[offset] = (byte)(value >> 24);
        buffer[offset + 1] = (byte)(value >> 16);
        buffer[offset + 2] = (byte)(value >> 8);
        buffer[offset + 3] = (byte)value;
    }

    /// <summary>
    /// The output length is 4 × values.Length, and element i lands at bytes 4i to 4i+3. An empty
    /// array gives an empty result.
    /// </summary>
    internal static byte[] WriteUInt32BigEndian(uint[] values)
    {
        byte[] buffer = new byte[4 * values.Length];
        WriteUInt32BigEndian(values, buffer, 0);
        return buffer;
    }

    /// <summary>
    /// The offset parameter is a local copy that advances by 4 per element, so the caller's
    /// variable is unchanged. The buffer must hold 4 × values.Length bytes from offset.
    /// </summary>
    internal static void WriteUInt32BigEndian(uint[] values, byte[] buffer, int offset)
    {
        for (int i = 0; i < values.Length; i++)
        {
            WriteUInt32BigEndian(values[i], buffer, offset);
            offset += 4;
        }
    }

    /// <summary>
    /// Each byte is cast to uint before shifting, so a top byte of 0x80 or more never passes
    /// through a negative int; {0x80,0,0,1} reads as 0x80000001.
    /// </summary>
    internal static uint ReadUInt32BigEndian(byte[] buffer)
    {
        return (uint)buffer[0] << 24 | (uint)buffer[1] << 16 | (uint)buffer[2] << 8 | buffer[3];
    }

    internal static uint ReadUInt32BigEndian(byte[] buffer, int offset)
    {
        return (uint)buffer[offset] << 24 | (uint)buffer[offset + 1] << 16 | (uint)buffer[offset + 2] << 8 | buffer[offset + 3];
    }

    /// <summary>
    /// Reads values.Length consecutive words. The array's length, not a count argument, decides how
    /// many bytes are consumed.
    /// </summary>
    internal static void ReadUInt32BigEndian(byte[] buffer, int offset, uint[] values)
    {
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = ReadUInt32BigEndian(buffer, offset);
            offset += 4;
        }
    }

    internal static byte[] WriteUInt64BigEndian(ulong value)
    {
        byte[] buffer = new byte[8];
        WriteUInt64BigEndian(value, buffer, 0);
        return buffer;
    }

    /// <summary>
    /// The high 32 bits go first, so 0x0102030405060708 becomes bytes 01 02 03 04 05 06 07 08.
    /// </summary>
    internal static void WriteUInt64BigEndian(ulong value, byte[] buffer)
    {
        WriteUInt32BigEndian((uint)(value >> 32), buffer);
        WriteUInt32BigEndian((uint)value, buffer, 4);
    }

    internal static void WriteUInt64BigEndian(ulong value, byte[] buffer, int offset)
    {
        WriteUInt32BigEndian((uint)(value >> 32), buffer, offset);
        WriteUInt32BigEndian((uint)value, buffer, offset + 4);
    }

    internal static byte[] WriteUInt64BigEndian(ulong[] values)
    {
        byte[] buffer = new byte[8 * values.Length];
        WriteUInt64BigEndian(values, buffer, 0);
        return buffer;
    }

    internal static void WriteUInt64BigEndian(ulong[] values, byte[] buffer, int offset)
    {
        for (int i = 0; i < values.Length; i++)
        {
            WriteUInt64BigEndian(values[i], buffer, offset);
            offset += 8;
        }
    }

    /// <summary>
    /// Joins the two big-endian halves, widening high to ulong before the 32-bit shift so no bits
    /// are lost.
    /// </summary>
    internal static ulong ReadUInt64BigEndian(byte[] buffer)
    {
        uint high = ReadUInt32BigEndian(buffer);
        uint low = ReadUInt32BigEndian(buffer, 4);
        return (ulong)high << 32 | low;
    }

    internal static ulong ReadUInt64BigEndian(byte[] buffer, int offset)
    {
        uint high = ReadUInt32BigEndian(buffer, offset);
        uint low = ReadUInt32BigEndian(buffer, offset + 4);
        return (ulong)high << 32 | low;
    }

    internal static void ReadUInt64BigEndian(byte[] buffer, int offset, ulong[] values)
    {
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = ReadUInt64BigEndian(buffer, offset);
            offset += 8;
        }
    }

    /// <summary>
    /// Least significant byte first, the reverse of the big-endian group, so 0x1234 becomes
    /// buffer[0]=0x34 and buffer[1]=0x12.
    /// </summary>
    internal static void WriteUInt16LittleEndian(ushort value, byte[] buffer)
    {
        buffer[0] = (byte)value;
        buffer[1] = (byte)(value >> 8);
    }

    internal static void WriteUInt16LittleEndian(ushort value, byte[] buffer, int offset)
    {
        buffer[offset] = (byte)value;
        buffer[offset + 1] = (byte)(value >> 8);
    }

    internal static ushort ReadUInt16LittleEndian(byte[] buffer)
    {
        return (ushort)(buffer[0] | buffer[1] << 8);
    }

    internal static ushort ReadUInt16LittleEndian(byte[] buffer, int offset)
    {
        return (ushort)(buffer[offset] | buffer[offset + 1] << 8);
    }

    internal static byte[] WriteUInt32LittleEndian(uint value)
    {
        byte[] buffer = new byte[4];
        WriteUInt32LittleEndian(value, buffer, 0);
        return buffer;
    }

    internal static void WriteUInt32LittleEndian(uint value, byte[] buffer)
    {
        buffer[0] = (byte)value;
        buffer[1] = (byte)(value >> 8);
        buffer[2] = (byte)(value >> 16);
        buffer[3] = (byte)(value >> 24);
    }

    internal static void WriteUInt32LittleEndian(uint value, byte[] buffer, int offset)
    {
        buffer[offset] = (byte)value;
        buffer[offset + 1] = (byte)(value >> 8);
        buffer[offset + 2] = (byte)(value >> 16);
        buffer[offset + 3] = (byte)(value >> 24);
    }

    internal static byte[] WriteUInt32LittleEndian(uint[] values)
    {
        byte[] buffer = new byte[4 * values.Length];
        WriteUInt32LittleEndian(values, buffer, 0);
        return buffer;
    }

    internal static void WriteUInt32LittleEndian(uint[] values, byte[] buffer, int offset)
    {
        for (int i = 0; i < values.Length; i++)
        {
            WriteUInt32LittleEndian(values[i], buffer, offset);
            offset += 4;
        }
    }

    /// <summary>
    /// Only bytes 1 to 3 need the uint cast; byte 0 stays in the low bits and widens implicitly.
    /// {0x01,0,0,0x80} reads as 0x80000001.
    /// </summary>
    internal static uint ReadUInt32LittleEndian(byte[] buffer)
    {
        return buffer[0] | (uint)buffer[1] << 8 | (uint)buffer[2] << 16 | (uint)buffer[3] << 24;
    }

    internal static uint ReadUInt32LittleEndian(byte[] buffer, int offset)
    {
        return buffer[offset] | (uint)buffer[offset + 1] << 8 | (uint)buffer[offset + 2] << 16 | (uint)buffer[offset + 3] << 24;
    }

    internal static void ReadUInt32LittleEndian(byte[] buffer, int offset, uint[] values)
    {
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = ReadUInt32LittleEndian(buffer, offset);
            offset += 4;
        }
    }

    /// <summary>
    /// Fills values[start] through values[start + count − 1] with count words read from offset, and
    /// leaves the other entries of values as they were.
    /// </summary>
    internal static void ReadUInt32LittleEndian(byte[] buffer, int offset, uint[] values, int start, int count)
    {
        for (int i = 0; i < count; i++)
        {
            values[start + i] = ReadUInt32LittleEndian(buffer, offset);
            offset += 4;
        }
    }

    /// <summary>
    /// Allocates count words. A count of zero returns an empty array without touching buffer, and a
    /// negative count throws OverflowException from the allocation.
    /// </summary>
    internal static uint[] ReadUInt32LittleEndian(byte[] buffer, int offset, int count)
    {
        uint[] values = new uint[count];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = ReadUInt32LittleEndian(buffer, offset);
            offset += 4;
        }
        return values;
    }

    internal static byte[] WriteUInt64LittleEndian(ulong value)
    {
        byte[] buffer = new byte[8];
        WriteUInt64LittleEndian(value, buffer, 0);
        return buffer;
    }

    /// <summary>
    /// The low 32 bits go first, so 0x0102030405060708 becomes bytes 08 07 06 05 04 03 02 01.
    /// </summary>
    internal static void WriteUInt64LittleEndian(ulong value, byte[] buffer)
    {
        WriteUInt32LittleEndian((uint)value, buffer);
        WriteUInt32LittleEndian((uint)(value >> 32), buffer, 4);
    }

    internal static void WriteUInt64LittleEndian(ulong value, byte[] buffer, int offset)
    {
        WriteUInt32LittleEndian((uint)value, buffer, offset);
        WriteUInt32LittleEndian((uint)(value >> 32), buffer, offset + 4);
    }

    internal static byte[] WriteUInt64LittleEndian(ulong[] values)
    {
        byte[] buffer = new byte[8 * values.Length];
        WriteUInt64LittleEndian(values, buffer, 0);
        return buffer;
    }

    internal static void WriteUInt64LittleEndian(ulong[] values, byte[] buffer, int offset)
    {
        for (int i = 0; i < values.Length; i++)
        {
            WriteUInt64LittleEndian(values[i], buffer, offset);
            offset += 8;
        }
    }

    /// <summary>
    /// The argument order differs from the read counterpart: the source range comes first, then the
    /// destination buffer and offset. Each of values[start .. start + count − 1] is written as 8
    /// bytes.
    /// </summary>
    internal static void WriteUInt64LittleEndian(ulong[] values, int start, int count, byte[] buffer, int offset)
    {
        for (int i = 0; i < count; i++)
        {
            WriteUInt64LittleEndian(values[start + i], buffer, offset);
            offset += 8;
        }
    }

    /// <summary>
    /// The low half sits at offset 0 and the high half at offset 4. Each is read little-endian, and
    /// the high half is shifted up 32 bits before the two are joined.
    /// </summary>
    internal static ulong ReadUInt64LittleEndian(byte[] buffer)
    {
        uint low = ReadUInt32LittleEndian(buffer);
        return (ulong)ReadUInt32LittleEndian(buffer, 4) << 32 | low;
    }

    internal static ulong ReadUInt64LittleEndian(byte[] buffer, int offset)
    {
        uint low = ReadUInt32LittleEndian(buffer, offset);
        return (ulong)ReadUInt32LittleEndian(buffer, offset + 4) << 32 | low;
    }

    internal static void ReadUInt64LittleEndian(byte[] buffer, int offset, ulong[] values)
    {
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = ReadUInt64LittleEndian(buffer, offset);
            offset += 8;
        }
    }

    /// <summary>
    /// Fills values[start .. start + count − 1], consuming 8 bytes per entry from offset.
    /// </summary>
    internal static void ReadUInt64LittleEndian(byte[] buffer, int offset, ulong[] values, int start, int count)
    {
        for (int i = 0; i < count; i++)
        {
            values[start + i] = ReadUInt64LittleEndian(buffer, offset);
            offset += 8;
        }
    }
}

/// <summary>
/// Adds nothing beyond the message it passes to InvalidCastException, so handlers for
/// InvalidCastException also catch it.
/// </summary>
internal sealed class CastMismatchException : InvalidCastException
{
    public CastMismatchException(string message) : base(message)
    {
    }
}

/// <summary>
/// Table-driven CRC-16 over the 0x1021 polynomial, processed most significant bit first. The table
/// belongs to the instance and is built in the constructor.
/// </summary>
internal sealed class Crc16Calculator
{
    /// <summary>
    /// Starting register value, taken from the HashSeed passed in; it is also the result for empty
    /// input.
    /// </summary>
    private ushort seed;
    private ushort[] table = new ushort[256];

    /// <summary>
    /// Entry i is the CRC of byte i shifted into a zero register. i is placed in the high byte, and
    /// over eight shift steps the polynomial is applied whenever bit 15 of crc xor value is set.
    /// For i = 1 that bit reaches bit 15 on the eighth step, so table[1] = 0x1021; table[0] is 0.
    /// </summary>
    public Crc16Calculator(HashSeed initial)
    {
        seed = (ushort)initial;
        for (int i = 0; i < table.Length; i++)
        {
            ushort crc = 0;
            ushort value = (ushort)(i << 8);
            for (int bit = 0; bit < 8; bit++)
            {
                if (((crc ^ value) & 0x8000) != 0)
                {
                    crc = (ushort)(crc << 1 ^ 0x1021);
                }
                else
                {
                    crc <<= 1;
                }
                value <<= 1;
            }
            table[i] = crc;
        }
    }

    public ushort Compute(byte[] data)
    {
        ushort crc = seed;
        for (int i = 0; i < data.Length; i++)
        {
            // C# gives & higher precedence than ^, so the index is (crc >> 8) ^ data[i]. Because
            // crc >> 8 is at most 0xFF, the index stays in 0..255. The cast truncates the int
            // result of crc << 8 back to 16 bits.
            crc = (ushort)(crc << 8 ^ table[crc >> 8 ^ 0xFF & data[i]]);
        }
        return crc;
    }

    /// <summary>
    /// BitConverter returns two bytes in the platform's byte order, not in either of the explicit
    /// orders of ByteOrderConverter.
    /// </summary>
    internal byte[] ComputeBytes(byte[] data)
    {
        return BitConverter.GetBytes(Compute(data));
    }
}

/// <summary>
/// Two keys are equal only when both the index and the key match, with object.Equals treating two
/// null keys as equal.
/// </summary>
[Tag]
internal struct ObjectKey : IEquatable<ObjectKey>
{
    private readonly object key;
    private readonly int index;

    public ObjectKey(object key, int index)
    {
        this.key = key;
        this.index = index;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public object GetKey()
    {
        return key;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public int GetIndex()
    {
        return index;
    }

    public bool Equals(ObjectKey other)
    {
        return index == other.index && object.Equals(key, other.key);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override bool Equals(object obj)
    {
        // Any other type, including null, compares unequal; a boxed ObjectKey is unboxed and
        // compared by value.
        if (obj is ObjectKey)
        {
            ObjectKey other = (ObjectKey)obj;
            return Equals(other);
        }
        return false;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override int GetHashCode()
    {
        // Hashes the same two parts that Equals compares, with a null key contributing 0.
        return HashHelper.MixHash(key?.GetHashCode() ?? 0, index);
    }
}
