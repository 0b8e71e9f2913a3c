/*
 * Wraps a native handle. The explicit conversion gives null for a zero handle and a new wrapper
 * otherwise, and GetOutput returns whatever abkj writes to its out parameter.
 */
using System;
using System.Windows.Forms;

namespace DorviLor
{
	[System.Runtime.InteropServices.Guid("53585141-D9F8-4095-8321-D73CF6BD116C")]
	internal sealed partial class ComObjectHandle3 : NativeObjectBase4
	{
		public ComObjectHandle3(nint handle) : base(handle)
		{
		}
		public static explicit operator ComObjectHandle3(nint handle)
		{
			if (!(handle == System.IntPtr.Zero))
			{
				return new ComObjectHandle3(handle);
			}
			return null;
		}
		public ComOutputBuffer GetOutput()
		{
			ComOutputBuffer output;
			abkj(out output);
			return output;
		}
	}
}
