/*
 * Formats unsigned integers as ASCII bytes in a MemorySpan<byte>: decimal digits, digits with
 * comma groups, fixed-width two- and four-digit fields, and two hexadecimal characters. The
 * counting helpers size the buffer first, because every writer fills from the last slot toward
 * slot zero and assumes the span is exactly as long as the text. Each digit comes from one shared
 * step: add 48 before dividing by ten, then subtract ten times the quotient, which leaves 48 plus
 * the remainder.
 */
using System.Runtime.CompilerServices;

internal static partial class DigitMath
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetDigitCount(ulong value)
    {
        var count = 1;
        uint head;
        // Values of eight digits or more are first cut down by 10^14 or 10^7, so the head fits a
        // uint and the ladder below covers at most seven digits. For 12345678 the head is 1 and
        // the result is 8; for ulong.MaxValue the head is 184467 and the result is 20.
        if (value >= 10000000ul)
        {
            if (value >= 100000000000000ul)
            {
                head = (uint)(value / 100000000000000);
                count += 14;
            }
            else { head = (uint)(value / 10000000); count += 7; }
        }
        else { head = (uint)value; }
        if (head >= 10)
        {
            if (head < 100) { count++; }
            else if (head < 1000) { count += 2; }
            else if (head < 10000) { count += 3; }
            else if (head < 100000) { count += 4; }
            else if (head < 1000000) { count += 5; }
            else { count += 6; }
        }
        return count;
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetDigitCount(uint value)
    {
        var count = 1;
        // Values of six digits or more drop five digits first, so uint.MaxValue leaves 42949 and
        // yields 10.
        if (value >= 100000) { count += 5; value /= 100000; }
        if (value >= 10)
        {
            if (value < 100) { count++; }
            else if (value < 1000) { count += 2; }
            else if (value < 10000) { count += 3; }
            else { count += 4; }
        }
        return count;
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetBitLength(ulong value)
    {
        // Counts hexadecimal digits rather than bits, halving the width at each step. For 0x1234
        // the 0xFF step gives 3 and leaves 0x12, the 15 step gives 4, and zero gives 1.
        var length = 1;
        if (value > uint.MaxValue) { length += 8; value >>= 32; }
        if (value > ushort.MaxValue) { length += 4; value >>= 16; }
        if (value > 0xFF) { length += 2; value >>= 8; }
        if (value > 15) { length++; }
        return length;
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static char GetCharOrDefault(in CharCursor cursor, char fallback)
    {
        var current = cursor.aaem();
        // The fallback is used only when both aaem() and aaen() return zero.
        if (current == 0 && cursor.aaen() == 0)
        {
            current = fallback;
        }
        return current;
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void FillWithZeroChars(MemorySpan<byte> buffer)
    {
        for (var index = 0; index < buffer.GetLength(); index++)
        {
            buffer[index] = 0x30;
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void WriteFlaggedPair(byte value, MemorySpan<byte> buffer, int offset, EncodingFlags flags)
    {
        // Spreads the two nibbles into separate bytes and biases them so the next line turns each
        // into an uppercase ASCII hexadecimal digit, high nibble first. For 0x3A the packed value
        // is 0x3341, which is "3A" before the flags are ORed into both bytes.
        var spread = ((value & 0xF0u) << 4) + (value & 0x0Fu) - 35209u;
        var packed = (uint)((-(int)spread & 0x7070) >>> 4) + spread + 0xB9B9u | (uint)flags;
        buffer[offset + 1] = (byte)packed;
        buffer[offset] = (byte)(packed >> 8);
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void WriteDigits(ulong value, MemorySpan<byte> buffer)
    {
        for (var index = buffer.GetLength() - 1; index >= 1; index--)
        {
            var shifted = 48ul + value;
            value /= 10;
            buffer[index] = (byte)(shifted - (value * 10));
        }
        // Slot zero takes whatever quotient is left, so the span length must match the digit
        // count. For 407 in three bytes the loop writes '7' and '0', and this line writes '4'.
        buffer[0] = (byte)(48ul + value);
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void WriteDigitsWithSeparators(ulong value, MemorySpan<byte> buffer)
    {
        int groupCount = 0;
        for (var index = buffer.GetLength() - 1; index >= 1; index--)
        {
            var shifted = 48ul + value;
            value /= 10;
            buffer[index] = (byte)(shifted - (value * 10));
            // After every third digit a comma goes into the next lower slot and the loop skips
            // past it, so the span must count the commas too. For example, 1234567 needs nine
            // bytes and becomes "1,234,567".
            if (groupCount == 2)
            {
                buffer[--index] = (byte)',';
                groupCount = 0;
            }
            else
            {
                groupCount++;
            }
        }
        buffer[0] = (byte)(48ul + value);
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void WriteDigits(uint value, MemorySpan<byte> buffer)
    {
        for (var index = buffer.GetLength() - 1; index >= 1; index--)
        {
            var shifted = 48u + value;
            value /= 10;
            buffer[index] = (byte)(shifted - (value * 10));
        }
        buffer[0] = (byte)(48u + value);
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void WriteFourDigits(uint value, MemorySpan<byte> buffer, int offset)
    {
        // Writes exactly four digits and keeps leading zeros, so 42 becomes "0042"; the value is
        // expected to be below 10000.
        var shifted = 48u + value;
        value /= 10;
        buffer[offset + 3] = (byte)(shifted - (value * 10));
        shifted = 48u + value;
        value /= 10;
        buffer[offset + 2] = (byte)(shifted - (value * 10));
        shifted = 48u + value;
        value /= 10;
        buffer[offset + 1] = (byte)(shifted - (value * 10));
        buffer[offset] = (byte)(48u + value);
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void WriteTwoDigits(uint value, MemorySpan<byte> buffer, int offset)
    {
        var shifted = 48u + value;
        value /= 10;
        buffer[offset + 1] = (byte)(shifted - (value * 10));
        buffer[offset] = (byte)(48u + value);
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ulong DivideWithRemainder(ulong dividend, ulong divisor, out ulong remainder)
    {
        var quotient = dividend / divisor;
        remainder = dividend - (quotient * divisor);
        return quotient;
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint DivideWithRemainder(uint dividend, uint divisor, out uint remainder)
    {
        var quotient = dividend / divisor;
        remainder = dividend - (quotient * divisor);
        return quotient;
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int CountTrailingDecimalZeros(uint value, out uint rest)
    {
        var count = 0;
        // Zero is skipped because it divides by ten with no remainder forever; it returns 0 with
        // rest 0. For 12000 the loop returns 3 with rest 12.
        if (value != 0)
        {
            for (; ; )
            {
                var quotient = DivideWithRemainder(value, 10u, out var remainder);
                if (remainder != 0) { break; }
                value = quotient; count++;
            }
        }
        rest = value;
        return count;
    }
}
