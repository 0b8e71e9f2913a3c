/*
 * Wraps a native interface pointer. GetInfo reads a raw region through zmi and builds a HandleInfo
 * from vhu then vht, and Invoke checks the result of zmm with adyf. A zero pointer converts to
 * null, and TakeOutput fetches an aof through zml without a check.
 */
using System;
using System.Runtime.InteropServices;

[Guid("191cfac3-a341-470d-b26e-a864f428319c")]
internal sealed partial class ComObjectHandle : ComObjectWrapper2
{
    public ComObjectHandle(IntPtr nativePointer) : base(nativePointer)
    {
    }

    public HandleInfo GetInfo()
    {
        NativeRegionRaw raw;
        zmi(out raw);
        return new HandleInfo(raw.vhu, raw.vht);
    }

    public void Invoke(int index, out ame item, out NativeHandle handle)
    {
        zmm(index, out item, out handle).adyf();
    }

    public static explicit operator ComObjectHandle(IntPtr nativePointer)
    {
        if (nativePointer != IntPtr.Zero)
        {
            return new ComObjectHandle(nativePointer);
        }
        return null;
    }

    public aof TakeOutput()
    {
        aof output;
        zml(out output);
        return output;
    }
}
