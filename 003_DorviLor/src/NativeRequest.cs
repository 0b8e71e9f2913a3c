/*
 * NativeRequest wraps a native request object. It can be built around an existing pointer, or
 * created through an owner from a handle, kind and record, and ReadValue fetches its value through
 * ReadValueCore.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Runtime.InteropServices;

[Guid("77395441-1c8f-4555-8683-f50dab0fe792")]
internal sealed partial class NativeRequest : ComFormat
{
	/// <summary>
	/// Starts as a wrapper with a zero pointer, then passes itself to owner.CreateRequest as the
	/// target of the new request.
	/// </summary>
	public NativeRequest(NativeObjectHandle2 owner, HandleBase handle, RequestKind kind, DataRecord record) : this(IntPtr.Zero)
	{
		owner.CreateRequest(handle, kind, record, this);
	}

	public NativeRequest(IntPtr intPtr) : base(intPtr)
	{}

	public static explicit operator NativeRequest(IntPtr intPtr)
	{
		if (!(intPtr == IntPtr.Zero))
		{
			return new NativeRequest(intPtr);
		}
		return null;
	}

	public HandleBase ReadValue()
	{
		HandleBase result;
		ReadValueCore(out result);
		return result;
	}


}
