/// <summary>
/// Pairs a managed array of wrapper objects with an unmanaged block of pointer-sized slots holding
/// their native handles, kept in step by index. SetItem pushes a wrapper's handle into its slot.
/// InsertRef goes the other way and hands the handle already in the slot to the wrapper. Dispose
/// frees the native block whether or not it is called from Dispose().
/// </summary>
internal class NativeHandleArray : ComArrayBase, System.Collections.IEnumerable
{
	protected NativeObjectBase2[] items;

	private nint pointer;

	public nint GetNativePointer()
	{
		return pointer;
	}

	public int Count()
	{
		// Items is null only when the params array was null, and that case counts as zero.
		if (items != null)
		{
			return items.Length;
		}
		return 0;
	}

	public NativeObjectBase2 GetItem(int index)
	{
		return items[index];
	}

	internal unsafe void InsertRef(int index, NativeObjectBase2 value)
	{
		items[index] = value;
		// Reads the handle already in the native slot, as opposed to SetItem, which writes one.
		value.SetHandle(((nint*)((System.IntPtr)pointer).ToPointer())[index]);
	}

	public unsafe void SetItem(int index, NativeObjectBase2 value)
	{
		items[index] = value;
		((nint*)((System.IntPtr)pointer).ToPointer())[index] = value.GetHandle();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			items = null;
		}
		GuidHelper.FreeMemory(pointer);
		// Zeroed so the freed address is not kept after disposal.
		pointer = System.IntPtr.Zero;
	}

	public System.Collections.IEnumerator GetEnumerator()
	{
		return items.GetEnumerator();
	}

	public NativeHandleArray(params NativeObjectBase2[] args)
	{
		items = args;
		pointer = System.IntPtr.Zero;
		if (items != null)
		{
			int num = args.Length;
			// A fresh array is used so SetItem writes into this object's storage and not into the
			// caller's args array.
			items = new NativeObjectBase2[num];
			pointer = GuidHelper.AllocateMemory(num * GuidHelper.SizeOf<nint>(), 16);
			for (int i = 0; i < num; i++)
			{
				SetItem(i, args[i]);
			}
		}
	}

	public NativeHandleArray(int cb)
	{
		items = new NativeObjectBase2[cb];
		pointer = GuidHelper.AllocateMemory(cb * GuidHelper.SizeOf<nint>(), 16);
	}
}
