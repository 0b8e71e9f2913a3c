/*
 * Wraps a native pointer and forwards get/set pairs for a buffer and a state value, plus a count,
 * each to one internal call. The explicit conversion turns a zero pointer into null rather than
 * into an empty wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("d59bab0a-68a2-455b-a5dc-9eb2854e2490")]
internal sealed partial class SessionWrapper : NativeCollectionBase
{
	public SessionWrapper(nint pointer)
		: base(pointer)
	{
	}

	public static explicit operator SessionWrapper(nint pointer)
	{
		if (!(pointer == System.IntPtr.Zero))
		{
			return new SessionWrapper(pointer);
		}
		return null;
	}

	public DataSource2 ReadBuffer()
	{
		return this.sar();
	}

	public void WriteBuffer(DataSource2 value)
	{
		this.saq(value);
	}

	public Quad ReadState()
	{
		Quad state;
		sat(out state);
		return state;
	}

	public void WriteState(Quad state)
	{
		this.sas(state);
	}

	public int GetCount()
	{
		return this.saw();
	}
}
