/*
 * Wraps a native handle and reads or writes a QuadInt value through QueryItemCore and SetItemCore.
 */
using System;
using System.Runtime.InteropServices;

[Guid("90f732e2-5092-4606-a819-8651970baccd")]
internal sealed partial class ComDispatchHandle : NativeHandleWrapper
{
	/// <summary>
	/// Starts with a zero pointer and lets owner.CreateHandle fill in this wrapper for the given
	/// item.
	/// </summary>
	public ComDispatchHandle(NativeResource owner, QuadInt item) : base(IntPtr.Zero)
	{
		owner.CreateHandle(item, this);
	}

	public ComDispatchHandle(IntPtr pointer) : base(pointer)
	{
	}

	/// <summary>
	/// A zero pointer converts to null rather than to an empty wrapper.
	/// </summary>
	public static explicit operator ComDispatchHandle(IntPtr pointer)
	{
		if (!(pointer == IntPtr.Zero))
		{
			return new ComDispatchHandle(pointer);
		}
		return null;
	}

	public QuadInt QueryItem()
	{
		QuadInt result;
		this.QueryItemCore(out result);
		return result;
	}

	public void SetItem(QuadInt item)
	{
		this.SetItemCore(item);
	}
}
