/*
 * Wraps native object pointers so managed code can pass memory regions to two native write calls
 * and read a native boolean value. The NativeBuffer overloads send the buffer's pointer and its
 * length cast to int. The generic overloads pin a struct in place and send its address and size.
 */
using System;
using System.Runtime.InteropServices;

[Guid("693ce632-7f2f-45de-93fe-18d88b37aa21")]
internal sealed partial class NativeBufferWriter : NativeObjectBase
{
	public NativeBufferWriter(nint a) : base(a)
	{
	}

	public void WriteBuffer(NativeBuffer a)
	{
		WriteBufferCore(a.GetPointer(), (int)a.Length);
	}

	public unsafe void WriteBuffer<T>(ref T a) where T : struct
	{
		// The struct stays pinned only inside this block, so its address is valid for the native
		// call and not after it returns.
		fixed (T* pointer = &a)
		{
			WriteBufferCore(new IntPtr((void*)pointer), GuidHelper.SizeOf<T>());
			return;
		}
	}

	public void WriteBytes(NativeBuffer a)
	{
		WriteBytesCore(a.GetPointer(), (int)a.Length);
	}

	public unsafe void WriteBytes<T>(ref T a) where T : struct
	{
		fixed (T* pointer = &a)
		{
			WriteBytesCore(new IntPtr((void*)pointer), GuidHelper.SizeOf<T>());
			return;
		}
	}

	public static explicit operator NativeBufferWriter(nint a)
	{
		// A zero pointer gives null instead of a wrapper, so callers can test the cast result for
		// null. The other wrappers' casts work the same way.
		if (!(a == IntPtr.Zero))
		{
			return new NativeBufferWriter(a);
		}
		return null;
	}
}
[Guid("29748ed6-8c9c-4a6a-be0b-d912e8538944")]
internal partial class NativeValueHolder : NativeHandleWrapper2
{
	public NativeValueHolder(nint a) : base(a)
	{
	}

	public static explicit operator NativeValueHolder(nint a)
	{
		if (!(a == IntPtr.Zero))
		{
			return new NativeValueHolder(a);
		}
		return null;
	}

	public NativeBool GetValue()
	{
		return QueryValue();
	}
}
