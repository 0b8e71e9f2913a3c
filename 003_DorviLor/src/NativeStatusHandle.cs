/*
 * Wraps a native session handle to read and set its status and to read a count. Each method makes
 * a single native call and returns its result.
 */
using System;
using System.Runtime.InteropServices;

[Guid("af671749-d241-4db8-8e41-dcc2e5c1a438")]
internal sealed partial class NativeStatusHandle : NativeSessionHandle
{
	public NativeStatusHandle(nint a) : base(a)
	{
	}

	public static explicit operator NativeStatusHandle(nint a)
	{
		if (!(a == IntPtr.Zero))
		{
			return new NativeStatusHandle(a);
		}
		return null;
	}

	public NativeStatus GetStatus()
	{
		QueryStatus(out var status);
		return status;
	}

	public void SetStatus(NativeStatus a)
	{
		ApplyStatus(a);
	}

	public int GetCount()
	{
		return QueryCount();
	}
}
