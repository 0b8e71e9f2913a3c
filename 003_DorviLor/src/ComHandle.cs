/*
 * Wraps a native pointer as a COM object; the explicit conversion maps a zero pointer to null.
 */
using System;
using System.Runtime.InteropServices;

[Guid("EFA008F9-F7A1-48BF-B05C-F224713CC0FF")]
internal sealed class ComHandle : NativeObjectBase2
{
	public ComHandle(nint pointer)
		: base(pointer)
	{
	}

	public static explicit operator ComHandle(nint pointer)
	{
		if (!(pointer == System.IntPtr.Zero))
		{
			return new ComHandle(pointer);
		}
		return null;
	}
}
