/*
 * Wraps a native handle as a NativeInterfaceBase. The explicit conversion from nint yields null
 * for a zero handle and a new wrapper otherwise.
 */
using System;
using System.Windows.Forms;

namespace DorviLor
{
	[System.Runtime.InteropServices.Guid("27F2A904-4EB8-441D-9678-0563F53E3E2F")]
	internal sealed class ComPointerHandle : NativeInterfaceBase
	{
		public ComPointerHandle(nint handle) : base(handle)
		{
		}
		public static explicit operator ComPointerHandle(nint handle)
		{
			if (!(handle == System.IntPtr.Zero))
			{
				return new ComPointerHandle(handle);
			}
			return null;
		}
	}
}
