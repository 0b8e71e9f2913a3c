/*
 * Typed handle over a native object pointer, tagged with a fixed GUID; the explicit IntPtr cast
 * yields null for a zero pointer instead of wrapping it.
 */
using System;
using System.Runtime.InteropServices;

[Guid("41e7d1f2-a591-4f7b-a2e5-fa9c843e1c12")]
internal sealed class ComHandleTwo : NativeObjectBase2
{
    public ComHandleTwo(IntPtr pointer) : base(pointer)
    {
    }

    public static explicit operator ComHandleTwo(IntPtr pointer)
    {
        if (pointer != IntPtr.Zero)
        {
            return new ComHandleTwo(pointer);
        }
        return null;
    }
}
