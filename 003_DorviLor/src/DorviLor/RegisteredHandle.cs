/*
 * A handle wrapper that starts either from a raw handle or with a zero handle that it registers
 * with an owner through aald. The explicit conversion from a zero nint yields null.
 */
using System;
using System.Windows.Forms;

namespace DorviLor
{
	[System.Runtime.InteropServices.Guid("B66F034F-D0E2-40ab-B436-6DE39E321A94")]
	internal sealed class RegisteredHandle : HandleBase
	{
		public RegisteredHandle(ComObjectHandle2 owner) : base(System.IntPtr.Zero)
		{
			owner.aald(this);
		}
		public RegisteredHandle(nint handle) : base(handle)
		{
		}
		public static explicit operator RegisteredHandle(nint handle)
		{
			if (!(handle == System.IntPtr.Zero))
			{
				return new RegisteredHandle(handle);
			}
			return null;
		}
	}
}
