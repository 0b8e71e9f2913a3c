/*
 * Typed handle over a native object pointer, tagged with a fixed GUID; the explicit IntPtr cast
 * yields null for a zero pointer instead of wrapping it.
 */
using System;
using System.Runtime.InteropServices;

[Guid("9b8b1336-00a5-4668-92b7-ced5d8bf9b7b")]
internal sealed class ComHandleOne : NativeObjectBase2
{
    public ComHandleOne(IntPtr pointer) : base(pointer)
    {
    }

    public static explicit operator ComHandleOne(IntPtr pointer)
    {
        if (pointer != IntPtr.Zero)
        {
            return new ComHandleOne(pointer);
        }
        return null;
    }
}
