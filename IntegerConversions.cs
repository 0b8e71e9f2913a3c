/*
 * Inlined helpers on int. The CopyValue methods return their argument unchanged, and the
 * SetSignBit methods OR it with int.MinValue, which sets only the top bit.
 */
using System.Runtime.CompilerServices;

internal static class IntegerConversions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int CopyValue(int value)
    {
        return value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int CopyValueB(int value)
    {
        return value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int CopyValueC(int value)
    {
        return value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int SetSignBit(int value)
    {
        // Example: 5 becomes 0x80000005, which is -2147483643. A value that is already negative
        // comes back as it is.
        return value | int.MinValue;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int SetSignBitB(int value)
    {
        return value | int.MinValue;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int CopyValueD(int value)
    {
        return value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int SetSignBitC(int value)
    {
        return value | int.MinValue;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int SetSignBitD(int value)
    {
        return value | int.MinValue;
    }
}
