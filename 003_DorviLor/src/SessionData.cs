/*
 * Holds a mode byte and four typed members (ckz, cnd, ceu, xd) beside a lazily created 10-byte
 * buffer. It nests StateOverlay, an explicit-layout view where Byte0 to Byte9 sit at offsets 0 to
 * 9 and the five members all start at offset 0, so they share storage.
 */
using System.Runtime.InteropServices;

internal struct SessionData
{
    internal byte[] buffer;
    public byte Mode;
    public ckz Primary;
    public cnd Secondary;
    public ceu Tertiary;
    public xd Extra;

    /// <summary>
    /// Creates the 10-byte buffer on the first call and keeps it. SessionData is a struct, so the
    /// stored array stays only in the instance the call runs on, and a call made through a copy
    /// allocates again.
    /// </summary>
    public byte[] GetBuffer()
    {
        return buffer ?? (buffer = new byte[10]);
    }

    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode)]
    internal struct StateOverlay
    {
        [FieldOffset(0)]
        public byte Byte0;
        [FieldOffset(1)]
        public byte Byte1;
        [FieldOffset(2)]
        public byte Byte2;
        [FieldOffset(3)]
        public byte Byte3;
        [FieldOffset(4)]
        public byte Byte4;
        [FieldOffset(5)]
        public byte Byte5;
        [FieldOffset(6)]
        public byte Byte6;
        [FieldOffset(7)]
        public byte Byte7;
        [FieldOffset(8)]
        public byte Byte8;
        [FieldOffset(9)]
        public byte Byte9;
        [FieldOffset(0)]
        public byte Mode;
        [FieldOffset(0)]
        public ckz Primary;
        [FieldOffset(0)]
        public cnd Secondary;
        [FieldOffset(0)]
        public ceu Tertiary;
        [FieldOffset(0)]
        public xd Extra;
    }
}
