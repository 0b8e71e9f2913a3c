/*
 * Wraps a native pointer: the explicit conversion turns a zero pointer into null instead of a
 * wrapper, and Attach forwards to AttachCore.
 */
using System;
using System.Runtime.InteropServices;

[Guid("D5A2F60C-37B2-44A2-937B-8D8EB9726821")]
internal sealed partial class NativeObjectWrapper2 : NativeObjectBase3
{
	public NativeObjectWrapper2(IntPtr nativePointer) : base(nativePointer)
	{
	}

	public static explicit operator NativeObjectWrapper2(IntPtr rIntPtr)
	{
		if (!(rIntPtr == IntPtr.Zero))
		{
			return new NativeObjectWrapper2(rIntPtr);
		}
		return null;
	}

	public void Attach(IntPtr nativePointer)
	{
		this.AttachCore(nativePointer);
	}
}
