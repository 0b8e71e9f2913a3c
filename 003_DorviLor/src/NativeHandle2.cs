/*
 * A native handle wrapper whose explicit IntPtr conversion returns null for a zero pointer and a
 * new NativeHandle2 otherwise.
 */
using System;
using System.Runtime.InteropServices;

[Guid("7C5F86DA-C7A1-4F05-B8E1-55A179FE5A35")]
internal sealed class NativeHandle2 : SafeHandleBase
{
	public NativeHandle2(IntPtr handle) : base(handle)
	{
	}

	public static explicit operator NativeHandle2(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new NativeHandle2(handle);
		}
		return null;
	}
}
