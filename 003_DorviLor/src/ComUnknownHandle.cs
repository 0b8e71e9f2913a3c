/*
 * A typed wrapper over a native pointer; converting a zero pointer yields null, so callers can
 * test the result for null instead of checking the pointer.
 */
using System;
using System.Runtime.InteropServices;

[Guid("553A9FF3-5693-4DF7-B52B-74806F7F2EB9")]
internal sealed class ComUnknownHandle : ComHandleBase
{
    public ComUnknownHandle(IntPtr pointer) : base(pointer)
    {
    }

    public static explicit operator ComUnknownHandle(IntPtr pointer)
    {
        if (!(pointer == IntPtr.Zero))
        {
            return new ComUnknownHandle(pointer);
        }
        return null;
    }
}
