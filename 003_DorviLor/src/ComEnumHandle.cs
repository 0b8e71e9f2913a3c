/*
 * Wraps a native pointer and reads a count through GetCountCore; converting a zero pointer yields
 * null rather than a wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("CFEE3140-1157-47CA-8B85-31BFCF3F2D0E")]
internal sealed partial class ComEnumHandle : NativeObjectBase2
{
    public ComEnumHandle(IntPtr pointer) : base(pointer)
    {
    }

    public static explicit operator ComEnumHandle(IntPtr pointer)
    {
        if (!(pointer == IntPtr.Zero))
        {
            return new ComEnumHandle(pointer);
        }
        return null;
    }

    public int GetCount()
    {
        return this.GetCountCore();
    }
}
