/*
 * Wraps a native COM pointer. CreateOrNull asks NativeComHelper for a pointer of this type and
 * returns null when none is obtained, just as the explicit conversion does for zero.
 */
using System;
using System.Runtime.InteropServices;

[Guid("119E7452-DE9E-40fe-8806-88F90C12B441")]
internal class ComPointer : NativeObjectBase2
{
	public ComPointer(nint pointer)
		: base(pointer)
	{
	}

	public static ComPointer CreateOrNull()
	{
		if (!NativeComHelper.TryGetComPointer<ComPointer>(out var pointer))
		{
			return null;
		}
		return new ComPointer(pointer);
	}

	public static explicit operator ComPointer(nint pointer)
	{
		if (!(pointer == System.IntPtr.Zero))
		{
			return new ComPointer(pointer);
		}
		return null;
	}
}
