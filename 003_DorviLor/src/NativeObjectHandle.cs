/*
 * Wraps a native object pointer, forwarding its two getters to inherited calls; the explicit
 * conversion turns IntPtr.Zero into null instead of a wrapper around a zero pointer.
 */
using System;
using System.Runtime.InteropServices;

[Guid("B71E6052-5AEA-4FA3-832E-F60D431F7E91")]
internal sealed partial class NativeObjectHandle : NativeObjectBase2
{
    public NativeObjectHandle(IntPtr handle)
      : base(handle)
    {
    }

    public static explicit operator NativeObjectHandle(IntPtr handle)
    {
        if (!(handle == IntPtr.Zero))
            return new NativeObjectHandle(handle);
        return null;
    }

    public NativeBool GetHandleInfo()
    {
        return oca();
    }

    public long GetOffset()
    {
        return ocd();
    }
}
