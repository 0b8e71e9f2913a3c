using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

internal sealed class AllBitsValues
{
    public AllBitsValues() { }

    //
    // Returns:
    //     A byte containing the value 0xFF.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static unsafe byte GetByte()
    {
        byte result = default(byte);

        *((byte*)&result) = 0xFF;

        return result;
    }

    //
    // Returns:
    //     An sbyte containing the value 0xFF.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static unsafe sbyte GetSByte()
    {
        sbyte result = default(sbyte);

        *((sbyte*)&result) = unchecked((sbyte)0xFF);

        return result;
    }

    //
    // Returns:
    //     An ushort containing the value 0xFFFF.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static unsafe ushort GetUInt16()
    {
        ushort result = default(ushort);

        *((ushort*)&result) = 0xFFFF;

        return result;
    }

    //
    // Returns:
    //     An short containing the value 0xFFFF.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static unsafe short GetInt16()
    {
        short result = default(short);

        *((short*)&result) = unchecked((short)0xFFFF);

        return result;
    }

    //
    // Returns:
    //     A uint containing the value 0xFFFFFFFF.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static unsafe uint GetUInt32()
    {
        uint result = default(uint);

        *((uint*)&result) = 0xFFFFFFFF;

        return result;
    }

    //
    // Returns:
    //     An int containing the value 0xFFFFFFFF.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static unsafe int GetInt32()
    {
        int result = default(int);

        *((int*)&result) = unchecked((int)0xFFFFFFFF);

        return result;
    }

    //
    // Returns:
    //     A ulong containing the value 0xFFFFFFFFFFFFFFFF.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static unsafe ulong GetUInt64()
    {
        ulong result = default(ulong);

        *((ulong*)&result) = 0xFFFFFFFFFFFFFFFF;

        return result;
    }

    //
    // Returns:
    //     A long containing the value 0xFFFFFFFFFFFFFFFF.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static unsafe long GetInt64()
    {
        long result = default(long);

        *((long*)&result) = unchecked((long)0xFFFFFFFFFFFFFFFF);

        return result;
    }

    //
    // Returns:
    //     A float containing the value 0xFFFFFFFF.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static unsafe float GetSingle()
    {
        float result = default(float);

        *((int*)&result) = unchecked((int)0xFFFFFFFF);

        return result;
    }

    //
    // Returns:
    //     A double containing the value 0xFFFFFFFFFFFFFFFF.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static unsafe double GetDouble()
    {
        double result = default(double);

        *((long*)&result) = unchecked((long)0xFFFFFFFFFFFFFFFF);

        return result;
    }
}
