/*
 * NativeCollectionHandle wraps a native collection, created from a context or attached through an
 * owner. Its array helpers allocate output arrays of the input length and let the native methods
 * fill them. GetItems first asks for the count, then fetches into an array of that size.
 */
using System;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

[Guid("5f49804d-7024-4d43-bfa9-d25984f53849")]
internal partial class NativeCollectionHandle : NativeObjectBase2
{
	public NativeCollectionHandle(NativeContext context, NativeSource source, NativeItem[] items, int mode, NativeFlags flags)
	{
		// The item count passed along is taken from the array, so items must not be null.
		context.CreateCollection(source, items.Length, items, mode, flags, this);
	}

	public NativeCollectionHandle(NativeHandleBase2 owner)
	{
		owner.AttachCollection(this);
	}

	public NativeCollectionHandle(IntPtr intPtr) : base(intPtr)
	{}

	public ConvertedItem[] ConvertShorts(short[] values, bool flag)
	{
		ConvertedItem[] array = new ConvertedItem[values.Length];
		// The output array matches the input length, one converted item per value.
		this.ConvertShorts(values, values.Length, array, (NativeBool)flag);
		return array;
	}

	public ConvertedItem[] BuildItems(float x, float y, MatrixValue? transform, bool useTransform, short[] values, bool flag)
	{
		ConvertedItem[] array = new ConvertedItem[values.Length];
		this.BuildItems(x, y, transform, (NativeBool)useTransform, values, values.Length, array, (NativeBool)flag);
		return array;
	}

	public short[] ConvertInts(int[] values)
	{
		short[] array = new short[values.Length];
		this.ConvertInts(values, values.Length, array);
		return array;
	}

	public NativeItem[] GetItems()
	{
		// The first call with a null array only reports how many items exist. The second call
		// fills an array of that size.
		int num = 0;
		this.GetItems(ref num, (NativeItem[])null);
		NativeItem[] array = new NativeItem[num];
		this.GetItems(ref num, array);
		return array;
	}

	public unsafe bool TryGetHandle(int index, out SourceInfo source, out IntPtr handle)
	{
		source = SourceInfo.Empty;
		IntPtr pointer = IntPtr.Zero;
		int length;
		NativeBool found;
		// Passes the address of a local pointer for the native side to fill.
		this.TryGetHandle(index, new IntPtr((void*)(&pointer)), out length, out handle, out found);
		// A source is built only when a pointer came back. Otherwise it stays SourceInfo.Empty,
		// and the found flag is still returned.
		if (pointer != IntPtr.Zero)
		{
			source = new SourceInfo(pointer, length);
		}
		return (bool)found;
	}

	public static explicit operator NativeCollectionHandle(IntPtr intPtr)
	{
		if (!(intPtr == IntPtr.Zero))
		{
			return new NativeCollectionHandle(intPtr);
		}
		return null;
	}

	public NativeSource GetSource()
	{
		return this.GetSourceCore();
	}

	public int GetCount()
	{
		return this.GetCountCore();
	}

	public NativeFlags GetFlags()
	{
		return this.GetFlagsCore();
	}
	
	public NativeBool GetFlag()
	{
		return this.GetFlagCore();
	}

	public NativeStatus GetStatus()
	{
		NativeStatus result;
		this.GetStatusCore(out result);
		return result;
	}

	public short GetCode()
	{
		return this.GetCodeCore();
	}

}
