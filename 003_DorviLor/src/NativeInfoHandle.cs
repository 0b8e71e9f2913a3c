/*
 * Wraps a native pointer as a disposable item and reads its info structure through one native
 * query. Casting a zero pointer gives null.
 */
using System;
using System.Runtime.InteropServices;

[Guid("0AA1AE0A-FA0E-4B84-8644-E05FF8E5ACB5")]
internal partial class NativeInfoHandle : DisposableItem
{
	public NativeInfoHandle(nint a) : base(a)
	{
	}

	public static explicit operator NativeInfoHandle(nint a)
	{
		if (!(a == IntPtr.Zero))
		{
			return new NativeInfoHandle(a);
		}
		return null;
	}

	public NativeInfo GetInfo()
	{
		QueryInfo(out var info);
		return info;
	}
}
