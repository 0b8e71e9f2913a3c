/*
 * Wraps a native drawing object through NativeObjectBase2. Each context constructor hands the new
 * instance to a NativeContext call, while the IntPtr constructor passes an existing handle to the
 * base. The getters only forward to the Fetch methods.
 */
using System;
using System.Runtime.InteropServices;

[Guid("2f0da53a-2add-47cd-82ee-d9ec34688e75")]
internal partial class NativeView : NativeObjectBase2
{
	public NativeView(NativeContext context)
	{
		context.abtx(this);
	}

	public NativeView(NativeContext context, IntPtr handle)
	{
		context.abty(handle, this);
	}

	public NativeView(NativeContext context, float first, float second, float third, ModeKind mode, BrushSpec style)
	{
		context.abtz(first, second, third, mode, style, this);
	}

	public NativeView(IntPtr handle)
		: base(handle)
	{
	}

	/// <summary>
	/// A zero handle yields null instead of a wrapper, so callers converting a possibly empty
	/// handle must check the result.
	/// </summary>
	public static explicit operator NativeView(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new NativeView(handle);
		}
		return null;
	}

	public float GetFirstValue()
	{
		return FetchFirstValue();
	}

	public float GetSecondValue()
	{
		return FetchSecondValue();
	}

	public float GetThirdValue()
	{
		return FetchThirdValue();
	}

	public ModeKind GetMode()
	{
		return FetchMode();
	}

	public BrushSpec GetStyle()
	{
		return FetchStyle();
	}
}
