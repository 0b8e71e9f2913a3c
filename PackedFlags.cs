/// <summary>
/// Packs three floats and one 32-bit word of bit fields into a 16-byte explicit layout. The floats
/// sit at offsets 0, 4 and 8, and every int field sits at offset 12, so all seven names are the
/// same word. Each accessor pair reads or writes only its own bit range: bits 0–7, bits 8–15, the
/// single bits 16 to 19, and bits 20–31.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
internal struct PackedFlags
{
    [System.Runtime.InteropServices.FieldOffset(0)]
    public float X;

    [System.Runtime.InteropServices.FieldOffset(4)]
    public float Y;

    [System.Runtime.InteropServices.FieldOffset(8)]
    public float Z;

    [System.Runtime.InteropServices.FieldOffset(12)]
    internal int lowByte;

    [System.Runtime.InteropServices.FieldOffset(12)]
    internal int secondByte;

    [System.Runtime.InteropServices.FieldOffset(12)]
    internal int flag16;

    [System.Runtime.InteropServices.FieldOffset(12)]
    internal int flag17;

    [System.Runtime.InteropServices.FieldOffset(12)]
    internal int flag18;

    [System.Runtime.InteropServices.FieldOffset(12)]
    internal int flag19;

    [System.Runtime.InteropServices.FieldOffset(12)]
    internal int highBits;

    public int GetLowByte()
    {
        return lowByte & 0xFF;
    }

    public void SetLowByte(int value)
    {
        // Only bits 0–7 change, so an input of 0x1AB is cut to 0xAB and the rest of the word keeps
        // its value.
        lowByte = (lowByte & ~0xFF) | (value & 0xFF);
    }

    public int GetSecondByte()
    {
        return (secondByte >> 8) & 0xFF;
    }

    public void SetSecondByte(int value)
    {
        secondByte = (secondByte & ~0xFF00) | ((value & 0xFF) << 8);
    }

    public bool GetFlag16()
    {
        return ((flag16 >> 16) & 1) != 0;
    }

    public void SetFlag16(bool value)
    {
        flag16 = (flag16 & ~0x10000) | ((value ? 1 : 0) << 16);
    }

    public bool GetFlag17()
    {
        return ((flag17 >> 17) & 1) != 0;
    }

    public void SetFlag17(bool value)
    {
        flag17 = (flag17 & ~0x20000) | ((value ? 1 : 0) << 17);
    }

    public bool GetFlag18()
    {
        return ((flag18 >> 18) & 1) != 0;
    }

    public void SetFlag18(bool value)
    {
        flag18 = (flag18 & ~0x40000) | ((value ? 1 : 0) << 18);
    }

    public bool GetFlag19()
    {
        return ((flag19 >> 19) & 1) != 0;
    }

    public void SetFlag19(bool value)
    {
        flag19 = (flag19 & ~0x80000) | ((value ? 1 : 0) << 19);
    }

    public int GetHighBits()
    {
        return (highBits >> 20) & 0xFFF;
    }

    public void SetHighBits(int value)
    {
        // Keeps bits 0–19 and replaces the top 12. For example, 0x1234 is masked to 0x234 and
        // stored as 0x23400000 above the untouched low bits.
        highBits = (highBits & 0xFFFFF) | ((value & 0xFFF) << 20);
    }
}
