/*
 * Wraps a native pointer, turning a zero pointer into null on conversion, and exposes the count
 * that GetCountCore reports.
 */
using System;
using System.Runtime.InteropServices;

[Guid("9dbe4c0d-3572-4dd9-9825-5530813bb712")]
internal sealed partial class NativeCounter : NativeCollectionBase
{
	public NativeCounter(IntPtr nativePointer) : base(nativePointer)
	{
	}

	public static explicit operator NativeCounter(IntPtr rIntPtr)
	{
		if (!(rIntPtr == IntPtr.Zero))
		{
			return new NativeCounter(rIntPtr);
		}
		return null;
	}

	public int GetCount()
	{
		return this.GetCountCore();
	}
}
