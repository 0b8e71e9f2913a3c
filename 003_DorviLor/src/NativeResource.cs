/*
 * Wraps a native resource object. It adds helpers that pass array lengths to native calls, read
 * its dimensions into a PackedPoint, and query one of two flag blocks.
 */
using System;
using System.Runtime.InteropServices;

[Guid("3d9f916b-27dc-4ad7-b4f1-64945340f563")]
internal partial class NativeResource : NativeObjectBase2
{
	public NativeResource(nint a) : base(a)
	{
	}

	public PackedPoint GetDimensions()
	{
		PackedPoint point = default(PackedPoint);
		// X and Y are written straight into the local struct through out parameters, then the
		// struct is returned by value.
		GetDimensionsCore(out point.X, out point.Y);
		return point;
	}

	public NativeItem2 CopyItems(NativeItem2[] a)
	{
		return CopyItems(a, a.Length);
	}

	public void WriteBlob(Guid a, byte[] data)
	{
		// The whole array length is sent. A null array throws as soon as its Length is read,
		// before any native call.
		WriteBlob(a, data, data.Length);
	}

	public void WriteBuffer(Guid a, byte[] data)
	{
		WriteBuffer(a, data, data.Length);
	}

	public void WriteChunk(Guid a, byte[] data)
	{
		WriteChunk(a, data, data.Length);
	}

	/// <summary>
	/// Each supported kind fills a stack struct of its own size through its address. A failed
	/// native call returns false instead of throwing, while an unsupported kind throws
	/// ResultException.
	/// </summary>
	public unsafe bool GetFlag(NativeQueryKind a)
	{
		switch (a)
		{
		case NativeQueryKind.Flags:
		{
			NativeFlagsBlock value = default(NativeFlagsBlock);
			if (GetFlag(NativeQueryKind.Flags, new IntPtr(&value), GuidHelper.SizeOf<NativeFlagsBlock>()).Failed())
			{
				return false;
			}
			return (bool)value.Enabled;
		}
		case NativeQueryKind.Options:
		{
			NativeOptionsBlock value2 = default(NativeOptionsBlock);
			if (GetFlag(NativeQueryKind.Options, new IntPtr(&value2), GuidHelper.SizeOf<NativeOptionsBlock>()).Failed())
			{
				return false;
			}
			return (bool)value2.Enabled;
		}
		default:
			throw new ResultException(ObfuscatedStringCache.GetString(667290110), new object[0]);
		}
	}

	public static explicit operator NativeResource(nint a)
	{
		if (!(a == IntPtr.Zero))
		{
			return new NativeResource(a);
		}
		return null;
	}
}
