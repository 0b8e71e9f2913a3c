/*
 * Wraps a native object pointer. One constructor starts from a zero pointer and has
 * NativeObject.abrl fill it for a context, and the explicit conversion maps a zero pointer to null
 * rather than to a wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid ("394ea6a3-0c34-4321-950b-6ca20f0be6c7")]
internal class NativeObjectHandle2 : GraphicsContext
{
	public NativeObjectHandle2 (NativeObject nativeObject, ContextHandle4 context) : base(IntPtr.Zero)
	{
		nativeObject.abrl (context, this);
	}
	public NativeObjectHandle2 (IntPtr ptr) : base(ptr)
	{
	}
	public static explicit operator NativeObjectHandle2 (IntPtr ptr)
	{
		NativeObjectHandle2 result;
		if (ptr == IntPtr.Zero)
		{
			result = null;
		}
		else
		{
			result = new NativeObjectHandle2 (ptr);
		}
		return result;
	}
}
