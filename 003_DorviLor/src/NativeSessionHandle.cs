/*
 * NativeSessionHandle wraps a native session pointer. A zero pointer converts to null, and
 * GetSessionInfo returns the DeviceHandle that GetSessionInfoCore writes out.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;

[Guid("2cd90691-12e2-11dc-9fed-001143a055f9")]
internal partial class NativeSessionHandle : NativeObjectBase2
{

	public NativeSessionHandle(IntPtr intPtr) : base(intPtr)
	{}

	public static explicit operator NativeSessionHandle(IntPtr intPtr)
	{
		if (!(intPtr == IntPtr.Zero))
		{
			return new NativeSessionHandle(intPtr);
		}
		return null;
	}

	public DeviceHandle GetSessionInfo()
	{
		DeviceHandle result;
		GetSessionInfoCore(out result);
		return result;
	}

}
