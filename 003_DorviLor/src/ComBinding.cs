[System.Runtime.InteropServices.Guid("3c8d99d1-4fbf-4181-a82c-af66bf7bd24e")]
internal sealed partial class ComBinding : NativeBinding
{
	public ComBinding(nint v)
		: base(v)
	{
	}

	/// <summary>
	/// A zero pointer converts to null instead of a wrapper.
	/// </summary>
	public static explicit operator ComBinding(nint value)
	{
		if (!(value == System.IntPtr.Zero))
		{
			return new ComBinding(value);
		}
		return null;
	}

	/// <summary>
	/// Returns the value that QueryHandleInfo writes to its out parameter.
	/// </summary>
	public NativeHandleInfo GetHandleInfo()
	{
		QueryHandleInfo(out var factor);
		return factor;
	}
}
