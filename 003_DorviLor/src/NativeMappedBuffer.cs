[System.Runtime.InteropServices.Guid("cafcb56c-6ac3-4889-bf47-9e23bbd260ec")]
internal partial class NativeMappedBuffer : ComBase
{
	public NativeMappedBuffer(nint a) : base(a)
	{
	}

	public HandleInfo LockRegion(NativeLockFlags a)
	{
		// The lock flags are passed as an int. The result carries the region's data pointer and
		// pitch.
		LockRegion(out var region, (int)a);
		return new HandleInfo(region.Data, region.Pitch);
	}

	public HandleInfo LockRegion(NativeLockFlags a, out NativeBuffer buffer)
	{
		HandleInfo info = LockRegion(a);
		// The buffer length is the description's height times info.flags. For example, a height of
		// 100 and 256 gives 25600 bytes.
		buffer = new NativeBuffer(info.handle, (long)(GetDescription().Height * info.flags), true, true);
		return info;
	}

	public static NativeMappedBuffer Create(SessionHandle2 a, int iid)
	{
		// Queries the session for this type's Guid. The result is wrapped even when ppv is zero,
		// unlike the explicit cast below.
		a.QueryInterface(iid, GuidHelper.GetGuid(typeof(NativeMappedBuffer)), out var ppv);
		return new NativeMappedBuffer(ppv);
	}

	public static explicit operator NativeMappedBuffer(nint a)
	{
		if (!(a == System.IntPtr.Zero))
		{
			return new NativeMappedBuffer(a);
		}
		return null;
	}

	public NativeDescription GetDescription()
	{
		QueryDescription(out var description);
		return description;
	}
}
