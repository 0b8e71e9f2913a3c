/*
 * COM object wrapper built either from an existing pointer or by asking a source handle to create
 * one. Format and data are each read through a single out-parameter call.
 */
using System.Runtime.InteropServices;

[Guid("7f1f79e5-2796-416c-8f55-700f911445e5")]
internal sealed partial class ComDispatcher : ComReference
{
	public ComDispatcher(NativeObjectHandle2 source, ComFormat format, ref ComPropertyBag properties)
		: this(System.IntPtr.Zero)
	{
		// The instance starts with a zero pointer; source.rwj receives this object and fills it
		// from the format and property bag.
		source.rwj(format, ref properties, this);
	}

	public ComDispatcher(nint pointer)
		: base(pointer)
	{
	}

	public static explicit operator ComDispatcher(nint pointer)
	{
		if (!(pointer == System.IntPtr.Zero))
		{
			return new ComDispatcher(pointer);
		}
		return null;
	}

	public ComFormat GetFormat()
	{
		ComFormat format;
		see(out format);
		return format;
	}

	public ComPropertyBag GetData()
	{
		ComPropertyBag data;
		sef(out data);
		return data;
	}
}
