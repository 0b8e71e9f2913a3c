/*
 * Wraps a native interface pointer. Invoke forwards its arguments to zht and passes the returned
 * result to adyf, and InvokeResult hands back Invoke's out value. TakeOutput fetches a ComHandle
 * through zhr without checking any result.
 */
using System;
using System.Runtime.InteropServices;

[Guid("0439fc60-ca44-4994-8dee-3a9af7b732ec")]
internal partial class InteropHandle : cch
{
    public InteropHandle(IntPtr nativePointer) : base(nativePointer)
    {
    }

    public void Invoke(float x, float y, NativeDataBlock data, als mode, EffectSettings settings, MatrixValue? transform, int options, out SafeHandleBase output)
    {
        zht(x, y, data, mode, settings, transform, options, out output).adyf();
    }

    public SafeHandleBase InvokeResult(float x, float y, NativeDataBlock data, als mode, EffectSettings settings, MatrixValue? transform, int options)
    {
        SafeHandleBase output;
        Invoke(x, y, data, mode, settings, transform, options, out output);
        return output;
    }

    /// <summary>
    /// A zero pointer converts to null, not to a wrapper around nothing.
    /// </summary>
    public static explicit operator InteropHandle(IntPtr nativePointer)
    {
        if (nativePointer != IntPtr.Zero)
        {
            return new InteropHandle(nativePointer);
        }
        return null;
    }

    public ComHandle TakeOutput()
    {
        ComHandle output;
        zhr(out output);
        return output;
    }
}
