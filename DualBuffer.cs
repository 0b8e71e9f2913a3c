/*
 * Holds two 12-byte arrays that are allocated on first request, plus a fixed 24-byte record
 * layout.
 */
using System.Runtime.InteropServices;

internal struct DualBuffer
{
    /// <summary>
    /// DualBuffer is a struct, so an allocation made inside a getter lands only in the copy it was
    /// called on; copies taken before the first call still hold null.
    /// </summary>
    internal byte[] firstBuffer;
    internal byte[] secondBuffer;

    public byte[] GetFirstBuffer()
    {
        return firstBuffer ?? (firstBuffer = new byte[12]);
    }

    public byte[] GetSecondBuffer()
    {
        return secondBuffer ?? (secondBuffer = new byte[12]);
    }

    /// <summary>
    /// A sequential layout of 24 one-byte fields gives exactly 24 bytes with no padding; the
    /// CharSet setting has no effect here because there are no string or char fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct RawRecord
    {
        public byte Byte01;
        public byte Byte02;
        public byte Byte03;
        public byte Byte04;
        public byte Byte05;
        public byte Byte06;
        public byte Byte07;
        public byte Byte08;
        public byte Byte09;
        public byte Byte10;
        public byte Byte11;
        public byte Byte12;
        public byte Byte13;
        public byte Byte14;
        public byte Byte15;
        public byte Byte16;
        public byte Byte17;
        public byte Byte18;
        public byte Byte19;
        public byte Byte20;
        public byte Byte21;
        public byte Byte22;
        public byte Byte23;
        public byte Byte24;
    }
}
