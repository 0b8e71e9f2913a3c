/*
 * Typed handle built on HandleBase and tagged with a fixed GUID; the explicit IntPtr cast yields
 * null for a zero pointer instead of wrapping it.
 */
using System;
using System.Runtime.InteropServices;

[Guid("BEBEE9CB-83B0-4DCC-8132-B0AAA55EAC96")]
internal sealed class ComHandleThree : HandleBase
{
    public ComHandleThree(IntPtr pointer) : base(pointer)
    {
    }

    public static explicit operator ComHandleThree(IntPtr pointer)
    {
        if (pointer != IntPtr.Zero)
        {
            return new ComHandleThree(pointer);
        }
        return null;
    }
}
