/*
 * Wraps a native board pointer. One constructor starts from a zero pointer and has BoardBinder.lat
 * fill it for a context, and the explicit conversion returns null for a zero pointer.
 */
using System;
using System.Runtime.InteropServices;

[Guid ("d55ba0a4-6405-4694-aef5-08ee1a4358b4")]
internal sealed class NativeBoardHandle : NativeBoardBase
{
	public NativeBoardHandle (BoardBinder binder, BoardContext context) : base(IntPtr.Zero)
	{
		binder.lat (context, this);
	}
	public NativeBoardHandle (IntPtr ptr) : base(ptr)
	{
	}
	public static explicit operator NativeBoardHandle (IntPtr ptr)
	{
		NativeBoardHandle result;
		if (ptr == IntPtr.Zero)
		{
			result = null;
		}
		else
		{
			result = new NativeBoardHandle (ptr);
		}
		return result;
	}
}
