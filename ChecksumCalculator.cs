/*
 * A table-driven 16-bit CRC that uses the reflected polynomial 0xA001, starts from zero and applies
 * no final XOR; its table is filled once per instance in the constructor and then read by every
 * checksum call. AppEnvironment checks an update package's 2-byte checksum with it.
 */
using System;

/// <summary>
/// Utilities CRC16.
/// </summary>
internal sealed class ChecksumCalculator
{
    /// <summary>
    /// Entry i holds the CRC of the single byte i, so the checksum loop does one lookup per byte
    /// instead of eight bit steps.
    /// </summary>
    private readonly ushort[] lookupTable = new ushort[256];

    /// <summary>
    /// Initializes a new instance of the <see cref="ChecksumCalculator"/> class.
    /// </summary>
    public ChecksumCalculator()
    {
        ushort j;
        ushort cc;
        for (ushort i = 0; i < lookupTable.Length; i++)
        {
            j = 0;
            cc = i;
            // Eight shift steps per byte, least significant bit first, because the polynomial is
            // in reflected form. Worked for i = 1: j goes 0xA001, 0xF001, 0xD801, 0xCC01, 0xC601,
            // 0xC301, 0xC181, 0xC0C1, so lookupTable[1] is 0xC0C1.
            for (byte k = 0; k < 8; k++)
            {
                // If the low bit of the remainder differs from the low bit of the input, the
                // polynomial is folded in after the shift.
                if (((j ^ cc) & 1) != 0)
                    j = (ushort)((j >> 1) ^ 0xa001);
                else
                    j >>= 1;
                cc >>= 1;
            }
            lookupTable[i] = j;
        }
    }

    /// <summary>Calculate the CRC16 of an array of byte, starting at the given offset.</summary>
    /// <param name="p_buffer">Buffer of byte on which to calculate the CRC16</param>
    /// <param name="p_offset">Index of the first byte to include</param>
    /// <returns>The CRC16 value.</returns>
    public ushort ComputeChecksum(byte[] p_buffer, int p_offset)
    {
        // Because the CRC starts at zero, an offset at or past the end returns 0. A negative
        // offset throws an index exception, and a null buffer throws a null reference exception.
        ushort hwCrc = 0;
        for (int i = p_offset; i < p_buffer.Length; i++)
        {
            byte abyte = p_buffer[i];
            // The next data byte is mixed with the low byte of the running CRC to pick the table
            // entry, and the high byte shifts down into place. For the buffer {0x01} at offset 0,
            // this gives lookupTable[0 ^ 1] ^ 0 = 0xC0C1, which ComputeChecksumBytes returns as
            // {0xC1, 0xC0} on a little-endian machine.
            hwCrc = (ushort)(lookupTable[(byte)(hwCrc ^ abyte)] ^ (ushort)(hwCrc >> 8));
        }
        return hwCrc;
    }

    /// <summary>Calculate the CRC16 of an array of byte, starting at the given offset.</summary>
    /// <param name="p_buffer">Buffer of byte on which to calculate the CRC16</param>
    /// <param name="p_offset">Index of the first byte to include</param>
    /// <returns>The CRC16 value as bytes in machine byte order.</returns>
    public byte[] ComputeChecksumBytes(byte[] p_buffer, int p_offset) => BitConverter.GetBytes(ComputeChecksum(p_buffer, p_offset));
}
