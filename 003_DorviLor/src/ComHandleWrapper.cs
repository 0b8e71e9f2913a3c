/*
 * Wraps a native command-target pointer. OnCommand and Dispatch both forward to DispatchCore, and
 * Query gathers the three out values of QueryCore into one QueryResult.
 */
using System;
using System.Runtime.InteropServices;

[Guid("0d85573c-01e3-4f7d-bfd9-0d60608bf3c3")]
internal sealed partial class ComHandleWrapper : NativeItemCollection, NativeHandleSource, INativeCommandTarget, INativeObject, ComponentRef, IComSink, IDisposable
{
	public ComHandleWrapper(IntPtr nativePointer) : base(nativePointer)
	{
	}

	public void OnCommand(IDispatchCommand command)
	{
		this.DispatchCore(command);
	}

	public QueryResult Query(QuadInt region)
	{
		QueryResult result = default(QueryResult);
		this.QueryCore(region, out result.First, out result.Second, out result.Third);
		return result;
	}

	/// <summary>
	/// A zero pointer converts to null rather than to a wrapper.
	/// </summary>
	public static explicit operator ComHandleWrapper(IntPtr rIntPtr)
	{
		if (!(rIntPtr == IntPtr.Zero))
		{
			return new ComHandleWrapper(rIntPtr);
		}
		return null;
	}

	public void Dispatch(IDispatchCommand command)
	{
		this.DispatchCore(command);
	}
}
