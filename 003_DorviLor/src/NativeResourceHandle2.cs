/*
 * NativeResourceHandle2 is a typed wrapper over a native list pointer, and its explicit conversion
 * turns a zero pointer into null.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

[Guid("94C9B4EE-A09F-4f92-8A1E-4A9BCE7E76FB")]
internal sealed class NativeResourceHandle2 : NativeListBase
{

	public NativeResourceHandle2(IntPtr intPtr) : base(intPtr)
	{}

	public static explicit operator NativeResourceHandle2(IntPtr intPtr)
	{
		if (!(intPtr == IntPtr.Zero))
		{
			return new NativeResourceHandle2(intPtr);
		}
		return null;
	}

}
