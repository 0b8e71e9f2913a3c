/*
 * Wraps a native object pointer; the explicit conversion turns a zero pointer into null instead of
 * a wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("2F642AFE-9C68-4F40-B8BE-457401AFCB3D")]
internal class ObjectHandle : NativeObjectBase2
{
	public ObjectHandle(IntPtr nativePointer) : base(nativePointer)
	{
	}

	public static explicit operator ObjectHandle(IntPtr rIntPtr)
	{
		if (!(rIntPtr == IntPtr.Zero))
		{
			return new ObjectHandle(rIntPtr);
		}
		return null;
	}
}
