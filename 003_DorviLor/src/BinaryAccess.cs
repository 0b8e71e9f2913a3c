/*
 * Converts between byte arrays and unsigned integers in two byte orders, and fills or empties
 * fixed-layout structs from those arrays. 32-bit words use little-endian order and 64-bit words
 * use big-endian order. The block and state helpers call the word readers and writers at fixed
 * strides, so each struct field maps to one slot in the buffer. No method checks lengths itself;
 * an index past the end of the array raises the usual index exception.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

internal static class BinaryAccess
{
    /// <summary>
    /// Puts the byte at offset in the lowest position, so bytes 01 02 03 04 read as 0x04030201.
    /// Four bytes from offset must exist.
    /// </summary>
    internal static uint ReadUInt32LittleEndian(byte[] buffer, int offset)
    {
        return (uint)buffer[offset] |
            ((uint)buffer[offset + 1] << 8) |
            ((uint)buffer[offset + 2] << 16) |
            ((uint)buffer[offset + 3] << 24);
    }

    /// <summary>
    /// Writes the lowest byte first, which reverses ReadUInt32LittleEndian. If the buffer is too
    /// short, the bytes before the failing index are already written when the exception is raised.
    /// </summary>
    internal static void WriteUInt32LittleEndian(byte[] buffer, int offset, uint value)
    {
        buffer[offset] = (byte)value;
        buffer[offset + 1] = (byte)(value >> 8);
        buffer[offset + 2] = (byte)(value >> 16);
        buffer[offset + 3] = (byte)(value >> 24);
    }

    /// <summary>
    /// Puts the byte at offset in the highest position, so bytes 00 … 00 01 read as 1. Eight bytes
    /// from offset must exist.
    /// </summary>
    internal static ulong ReadUInt64BigEndian(byte[] buffer, int offset)
    {
        return (ulong)buffer[offset + 7] |
            ((ulong)buffer[offset + 6] << 8) |
            ((ulong)buffer[offset + 5] << 16) |
            ((ulong)buffer[offset + 4] << 24) |
            ((ulong)buffer[offset + 3] << 32) |
            ((ulong)buffer[offset + 2] << 40) |
            ((ulong)buffer[offset + 1] << 48) |
            ((ulong)buffer[offset] << 56);
    }

    /// <summary>
    /// Writes the mirror image of ReadUInt64BigEndian, with the last byte first and the most
    /// significant byte at offset.
    /// </summary>
    internal static void WriteUInt64BigEndian(byte[] buffer, int offset, ulong value)
    {
        buffer[offset + 7] = (byte)value;
        buffer[offset + 6] = (byte)(value >> 8);
        buffer[offset + 5] = (byte)(value >> 16);
        buffer[offset + 4] = (byte)(value >> 24);
        buffer[offset + 3] = (byte)(value >> 32);
        buffer[offset + 2] = (byte)(value >> 40);
        buffer[offset + 1] = (byte)(value >> 48);
        buffer[offset] = (byte)(value >> 56);
    }

    /// <summary>
    /// Reads eight little-endian words from 32 consecutive bytes into acei through acep, in that
    /// order.
    /// </summary>
    internal static void ReadHashState(out HashState<uint> state, byte[] buffer, int offset)
    {
        state.acei = ReadUInt32LittleEndian(buffer, offset);
        state.acej = ReadUInt32LittleEndian(buffer, offset + 4);
        state.acek = ReadUInt32LittleEndian(buffer, offset + 8);
        state.acel = ReadUInt32LittleEndian(buffer, offset + 12);
        state.acem = ReadUInt32LittleEndian(buffer, offset + 16);
        state.acen = ReadUInt32LittleEndian(buffer, offset + 20);
        state.aceo = ReadUInt32LittleEndian(buffer, offset + 24);
        state.acep = ReadUInt32LittleEndian(buffer, offset + 28);
    }

    /// <summary>
    /// Reads sixteen big-endian 64-bit words from 128 bytes at an 8-byte stride, so offset + 120
    /// ends up in npe.
    /// </summary>
    internal static void ReadBlock64(out BlockState<ulong> block, byte[] buffer, int offset)
    {
        block.noo = ReadUInt64BigEndian(buffer, offset);
        block.nop = ReadUInt64BigEndian(buffer, offset + 8);
        block.noq = ReadUInt64BigEndian(buffer, offset + 16);
        block.nor = ReadUInt64BigEndian(buffer, offset + 24);
        block.nos = ReadUInt64BigEndian(buffer, offset + 32);
        block.nou = ReadUInt64BigEndian(buffer, offset + 40);
        block.nov = ReadUInt64BigEndian(buffer, offset + 48);
        block.now = ReadUInt64BigEndian(buffer, offset + 56);
        block.nox = ReadUInt64BigEndian(buffer, offset + 64);
        block.noy = ReadUInt64BigEndian(buffer, offset + 72);
        block.noz = ReadUInt64BigEndian(buffer, offset + 80);
        block.npa = ReadUInt64BigEndian(buffer, offset + 88);
        block.npb = ReadUInt64BigEndian(buffer, offset + 96);
        block.npc = ReadUInt64BigEndian(buffer, offset + 104);
        block.npd = ReadUInt64BigEndian(buffer, offset + 112);
        block.npe = ReadUInt64BigEndian(buffer, offset + 120);
    }

    /// <summary>
    /// Reads the same sixteen fields as 32-bit little-endian words from 64 bytes at a 4-byte
    /// stride.
    /// </summary>
    internal static void ReadBlock32(out BlockState<uint> block, byte[] buffer, int offset)
    {
        block.noo = ReadUInt32LittleEndian(buffer, offset);
        block.nop = ReadUInt32LittleEndian(buffer, offset + 4);
        block.noq = ReadUInt32LittleEndian(buffer, offset + 8);
        block.nor = ReadUInt32LittleEndian(buffer, offset + 12);
        block.nos = ReadUInt32LittleEndian(buffer, offset + 16);
        block.nou = ReadUInt32LittleEndian(buffer, offset + 20);
        block.nov = ReadUInt32LittleEndian(buffer, offset + 24);
        block.now = ReadUInt32LittleEndian(buffer, offset + 28);
        block.nox = ReadUInt32LittleEndian(buffer, offset + 32);
        block.noy = ReadUInt32LittleEndian(buffer, offset + 36);
        block.noz = ReadUInt32LittleEndian(buffer, offset + 40);
        block.npa = ReadUInt32LittleEndian(buffer, offset + 44);
        block.npb = ReadUInt32LittleEndian(buffer, offset + 48);
        block.npc = ReadUInt32LittleEndian(buffer, offset + 52);
        block.npd = ReadUInt32LittleEndian(buffer, offset + 56);
        block.npe = ReadUInt32LittleEndian(buffer, offset + 60);
    }

    /// <summary>
    /// Writes the inverse of ReadBlock32, with the same field order and offsets. The block is
    /// passed by ref only to avoid a copy, and it is not modified.
    /// </summary>
    internal static void WriteBlock32(byte[] buffer, int offset, ref BlockState<uint> block)
    {
        WriteUInt32LittleEndian(buffer, offset, block.noo);
        WriteUInt32LittleEndian(buffer, offset + 4, block.nop);
        WriteUInt32LittleEndian(buffer, offset + 8, block.noq);
        WriteUInt32LittleEndian(buffer, offset + 12, block.nor);
        WriteUInt32LittleEndian(buffer, offset + 16, block.nos);
        WriteUInt32LittleEndian(buffer, offset + 20, block.nou);
        WriteUInt32LittleEndian(buffer, offset + 24, block.nov);
        WriteUInt32LittleEndian(buffer, offset + 28, block.now);
        WriteUInt32LittleEndian(buffer, offset + 32, block.nox);
        WriteUInt32LittleEndian(buffer, offset + 36, block.noy);
        WriteUInt32LittleEndian(buffer, offset + 40, block.noz);
        WriteUInt32LittleEndian(buffer, offset + 44, block.npa);
        WriteUInt32LittleEndian(buffer, offset + 48, block.npb);
        WriteUInt32LittleEndian(buffer, offset + 52, block.npc);
        WriteUInt32LittleEndian(buffer, offset + 56, block.npd);
        WriteUInt32LittleEndian(buffer, offset + 60, block.npe);
    }
}
