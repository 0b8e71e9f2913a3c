/// <summary>
/// Wraps a native interface pointer; the explicit conversion from a pointer yields null for zero
/// instead of a wrapper with no handle.
/// </summary>
[System.Runtime.InteropServices.Guid("0c733a30-2a1c-11ce-ade5-00aa0044773d")]
internal class ComWrapper : NativeObjectBase2, IDataSource, ComponentRef, IComSink, System.IDisposable
{
	public ComWrapper(nint v)
		: base(v)
	{
	}

	public static explicit operator ComWrapper(nint value)
	{
		if (!(value == System.IntPtr.Zero))
		{
			return new ComWrapper(value);
		}
		return null;
	}
}
