/*
 * Packs five small fields into one byte. Every named field sits at offset 0 and aliases the same
 * byte, and each accessor masks only its own bits: bits 0–1, bits 2–3, bit 4, bit 5 and bits 6–7.
 * Every setter keeps all other bits, so the fields can be set in any order.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode)]
internal struct PacketFlags
{
    [FieldOffset(0)]
    internal byte lowBits;
    [FieldOffset(0)]
    internal byte midBits;
    [FieldOffset(0)]
    internal byte flag4;
    [FieldOffset(0)]
    internal byte flag5;
    [FieldOffset(0)]
    internal byte highBits;

    public NativeResult GetLowBitsKind()
    {
        return (NativeResult)GetLowBits();
    }

    public void SetLowBitsKind(NativeResult kind)
    {
        SetLowBits((byte)kind);
    }

    public NativeResult GetMidBitsKind()
    {
        return (NativeResult)GetMidBits();
    }

    public void SetMidBitsKind(NativeResult kind)
    {
        SetMidBits((byte)kind);
    }

    internal byte GetLowBits()
    {
        return (byte)(lowBits & 3);
    }

    internal void SetLowBits(byte value)
    {
        lowBits = (byte)((lowBits & ~0x03) | (value & 3));
    }

    internal byte GetMidBits()
    {
        return (byte)((midBits >> 2) & 3);
    }

    internal void SetMidBits(byte value)
    {
        // Example: on a byte holding 0x01, SetMidBits(3) clears bits 2–3 and ORs in 3 << 2, giving
        // 0x0D, and GetLowBits still returns 1. A value above 3 loses its upper bits.
        midBits = (byte)((midBits & ~0x0C) | ((value & 3) << 2));
    }

    public bool GetFlag4()
    {
        return ((flag4 >> 4) & 1) != 0;
    }

    public void SetFlag4(bool value)
    {
        flag4 = (byte)((flag4 & ~0x10) | (((value ? 1 : 0) & 1) << 4));
    }

    public bool GetFlag5()
    {
        return ((flag5 >> 5) & 1) != 0;
    }

    public void SetFlag5(bool value)
    {
        flag5 = (byte)((flag5 & ~0x20) | (((value ? 1 : 0) & 1) << 5));
    }

    internal byte GetHighBits()
    {
        return (byte)((highBits >> 6) & 3);
    }

    internal void SetHighBits(byte value)
    {
        highBits = (byte)((highBits & ~0xC0) | ((value & 3) << 6));
    }
}
