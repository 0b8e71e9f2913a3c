/*
 * Wraps a native interface pointer that receives raw bytes through zhw, either as a NativeBuffer's
 * pointer and length or as a pinned managed array.
 */
using System;
using System.Runtime.InteropServices;

[Guid("0359dc30-95e6-4568-9055-27720d130e93")]
internal sealed partial class NativeBufferHandle : NativeObjectBase2
{
    public NativeBufferHandle(IntPtr nativePointer) : base(nativePointer)
    {
    }

    public void WriteBuffer(NativeBuffer buffer)
    {
        zhw(buffer.ZwEIvUkOYQHvkqK6ugpGDjrNo(), (int)buffer.Length);
    }

    public unsafe void WriteArray<T>(T[] data) where T : unmanaged
    {
        // The array stays pinned only for the zhw call, and the byte count is fib<T>() times the
        // element count. An empty array throws here because element 0 does not exist.
        fixed (T* pointer = &data[0])
        {
            zhw((IntPtr)(void*)pointer, GuidHelper.fib<T>() * data.Length);
        }
    }

    public static explicit operator NativeBufferHandle(IntPtr nativePointer)
    {
        if (nativePointer != IntPtr.Zero)
        {
            return new NativeBufferHandle(nativePointer);
        }
        return null;
    }
}
