[System.Runtime.InteropServices.Guid("770aae78-f26f-4dba-a829-253c83d1b387")]
internal partial class NativeEnumerator : NativeHandle4
{
	/// <summary>
	/// Creates a native object from the GUID on this type, then adopts the returned pointer as this
	/// wrapper's handle.
	/// </summary>
	public NativeEnumerator()
		: base(System.IntPtr.Zero)
	{
		ComFactory.CreateInstance(GuidHelper.GetGuid(GetType()), out var value);
		SetHandle(value);
	}

	public NativeEnumerator(nint value)
		: base(value)
	{
	}

	public DisposableItem GetItemAt(int iCat)
	{
		// Throws on a failure status instead of returning it.
		GetItemAt(iCat, out var info).ThrowIfFailed();
		return info;
	}

	public DisposableItem[] ReadAll()
	{
		System.Collections.Generic.List<DisposableItem> list = new System.Collections.Generic.List<DisposableItem>();
		DisposableItem info;
		// The index passed is the number of items collected so far, so indexes run 0, 1, 2 until
		// NoMoreItems is returned.
		while (GetItemAt(list.Count, out info) != (ResultCode)ResultEnum.NoMoreItems)
		{
			list.Add(info);
		}
		return list.ToArray();
	}

	public int Count()
	{
		int num = 0;
		while (true)
		{
			DisposableItem info;
			ResultCode result = GetItemAt(num, out info);
			// Each probed item is disposed at once because only the count is wanted.
			if (info != null)
			{
				info.Dispose();
			}
			if (result == (ResultCode)ResultEnum.NoMoreItems)
			{
				break;
			}
			num++;
		}
		return num;
	}

	public static explicit operator NativeEnumerator(nint value)
	{
		// A zero pointer gives null instead of a wrapper.
		if (!(value == System.IntPtr.Zero))
		{
			return new NativeEnumerator(value);
		}
		return null;
	}

	public NativeBool GetSessionHandle()
	{
		return QuerySessionHandle();
	}
}
