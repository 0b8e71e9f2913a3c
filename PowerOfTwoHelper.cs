/*
 * Picks a power-of-two block size of at least 16 for a byte count: GetLog2Units returns the
 * smallest k for which GetBlockSize(k), which is 16 shifted left by k, is at least size.
 */
using System.Runtime.CompilerServices;

internal static class PowerOfTwoHelper
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static int GetLog2Units(int size)
    {
        // Returns the bit length of (size - 1) / 16, found by halving the shift range. For
        // example, size 65 gives units 4, bit length 3 and a block of 128, while any size from 1
        // to 16 gives 0. Size 0 wraps to a large unsigned value and gives 28.
        uint units = (uint)(size - 1) >> 4;
        int log = 0;
        if (units > 65535u)
        {
            units >>= 16;
            log = 16;
        }
        if (units > 255u)
        {
            units >>= 8;
            log += 8;
        }
        if (units > 15u)
        {
            units >>= 4;
            log += 4;
        }
        if (units > 3u)
        {
            units >>= 2;
            log += 2;
        }
        if (units > 1u)
        {
            units >>= 1;
            log++;
        }
        return log + (int)units;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static int GetBlockSize(int log2Units)
    {
        int size = 16 << log2Units;
        return size;
    }
}
