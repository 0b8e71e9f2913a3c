/*
 * Wraps a native handle on a NativeValueHolder. Converting from a zero nint yields null. GetOutput
 * returns what ablk writes to its out parameter, and ReadBuffer passes on the record that ablm
 * returns.
 */
using System;
using System.Windows.Forms;

namespace DorviLor
{
	[System.Runtime.InteropServices.Guid("29748ED6-8C9C-4A6A-BE0B-D912E8538944")]
	internal sealed partial class NativeFactoryHandle2 : NativeValueHolder
	{
		public NativeFactoryHandle2(nint handle) : base(handle)
		{
		}
		public static explicit operator NativeFactoryHandle2(nint handle)
		{
			if (!(handle == System.IntPtr.Zero))
			{
				return new NativeFactoryHandle2(handle);
			}
			return null;
		}
		public ResultRecord GetOutput()
		{
			ResultRecord output;
			ablk(out output);
			return output;
		}
		public ReadBufferRecord ReadBuffer()
		{
			return ablm();
		}
	}
}
