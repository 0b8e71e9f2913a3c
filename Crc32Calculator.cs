/*
 * Computes a 32-bit cyclic redundancy check using a 256-entry lookup table that each instance
 * builds once in its constructor.
 */
using System;

internal sealed class Crc32Calculator
{
    private uint[] table;

    public Crc32Calculator()
    {
        // 3988292384 is 0xEDB88320, a reflected polynomial, so bits are handled least significant
        // first and each table step shifts right.
        uint polynomial = 3988292384u;
        this.table = new uint[256];
        uint entry = 0u;
        for (uint index = 0u; index < this.table.Length; index += 1u)
        {
            entry = index;
            for (int bit = 8; bit > 0; bit--)
            {
                if ((entry & 1u) == 1u)
                {
                    entry = entry >> 1 ^ polynomial;
                }
                else
                {
                    entry >>= 1;
                }
            }
            this.table[(int)index] = entry;
        }
    }

    public uint ComputeHash(byte[] data)
    {
        // The value starts at all ones and is inverted at the end, so empty input gives 0xFFFFFFFF
        // inverted, which is 0.
        uint crc = uint.MaxValue;
        for (int i = 0; i < data.Length; i++)
        {
            byte tableIndex = (byte)(crc & 255u ^ data[i]);
            crc = (crc >> 8 ^ this.table[tableIndex]);
        }
        return ~crc;
    }

    internal byte[] ComputeHashBytes(byte[] data)
    {
        // BitConverter lays out the four bytes in the machine's byte order.
        return BitConverter.GetBytes(this.ComputeHash(data));
    }
}
