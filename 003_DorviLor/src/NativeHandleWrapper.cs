/*
 * Wraps a native handle passed to the base class and exposes ykd() under two getters. The explicit
 * conversion turns a zero handle into null instead of a wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("b2efe1e7-729f-4102-949f-505fa21bf666")]
internal class NativeHandleWrapper : NativeObjectBase2, INativeObject, ComponentRef, IComSink, IDisposable
{
    public NativeHandleWrapper(nint handle)
        : base(handle)
    {
    }

    public int GetComponentId()
    {
        return ykd();
    }

    public static explicit operator NativeHandleWrapper(nint handle)
    {
        if (!(handle == IntPtr.Zero))
        {
            return new NativeHandleWrapper(handle);
        }
        return null;
    }

    public int GetHandleId()
    {
        return ykd();
    }
}
