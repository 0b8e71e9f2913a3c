/*
 * Carries one data record between managed fields and the NativeBlock struct passed to native code.
 * The record holds an optional object handle, a scale, three parallel arrays (short, float and
 * NativeElement) that share one count, flags and an extra int. ToNative allocates an HGlobal
 * buffer for each non-null array and copies it out; ReleaseNative frees exactly those buffers.
 * FromNative rebuilds the arrays from whatever buffers the block points to.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

internal sealed class NativeDataBlock : IDisposable
{
	/// <summary>
	/// Field order sets the layout native code reads, because a struct defaults to sequential
	/// layout. Reordering or inserting fields changes the offsets.
	/// </summary>
	internal struct NativeBlock
	{
		public nint objectHandle;

		public float scale;

		public int count;

		public nint shortPointer;

		public nint floatPointer;

		public nint structPointer;

		public NativeBool flags;

		public int extra;

		internal void FreeNativeBuffers()
		{
			if (shortPointer != System.IntPtr.Zero)
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(shortPointer);
			}
			if (floatPointer != System.IntPtr.Zero)
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(floatPointer);
			}
			if (structPointer != System.IntPtr.Zero)
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(structPointer);
			}
		}
	}

	private NativeCollectionHandle objectValue;

	private short[] shortData;

	private float[] floatData;

	private NativeElement[] structData;

	internal NativeCollectionHandle objectRef;

	public float scale;

	internal int count;

	internal nint reservedPointerA;

	internal nint reservedPointerB;

	internal nint reservedPointerC;

	public NativeBool flags;

	public int extraValue;

	public NativeDataBlock()
	{
	}

	public NativeCollectionHandle GetObject()
	{
		return objectValue;
	}

	public void SetObject(NativeCollectionHandle value)
	{
		objectValue = value;
	}

	public short[] GetShortData()
	{
		return shortData;
	}

	public void SetShortData(short[] value)
	{
		shortData = value;
	}

	public float[] GetFloatData()
	{
		return floatData;
	}

	public void SetFloatData(float[] value)
	{
		floatData = value;
	}

	public NativeElement[] GetStructData()
	{
		return structData;
	}

	public void SetStructData(NativeElement[] value)
	{
		structData = value;
	}

	internal void ReleaseNative(ref NativeBlock block)
	{
		block.FreeNativeBuffers();
	}

	internal void FromNative(ref NativeBlock block)
	{
		// A zero handle yields no object. A non-zero one gets a fresh NativeCollectionHandle,
		// replacing any earlier value without disposing it.
		SetObject((block.objectHandle != System.IntPtr.Zero) ? new NativeCollectionHandle(block.objectHandle) : null);
		if (GetObject() != null)
		{
			((ComponentRef)GetObject()).__n5733dcd3f47b08500a00c016();
		}
		scale = block.scale;
		count = block.count;
		// An array is rebuilt only when its pointer is set, sized from the block's shared count. A
		// zero pointer leaves the previous managed array in place.
		if (block.shortPointer != System.IntPtr.Zero)
		{
			SetShortData(new short[count]);
			if (count > 0)
			{
				GuidHelper.fif(block.shortPointer, GetShortData(), 0, count);
			}
		}
		if (block.floatPointer != System.IntPtr.Zero)
		{
			SetFloatData(new float[count]);
			if (count > 0)
			{
				GuidHelper.fif(block.floatPointer, GetFloatData(), 0, count);
			}
		}
		if (block.structPointer != System.IntPtr.Zero)
		{
			SetStructData(new NativeElement[count]);
			if (count > 0)
			{
				GuidHelper.fif(block.structPointer, GetStructData(), 0, count);
			}
		}
		flags = block.flags;
		extraValue = block.extra;
	}

	internal unsafe void ToNative(ref NativeBlock block)
	{
		block.objectHandle = ((GetObject() != null) ? GetObject().rcv() : System.IntPtr.Zero);
		block.scale = scale;
		// -1 marks the count as not yet set, so the first non-null array sets it and later arrays
		// are checked against it.
		block.count = -1;
		block.shortPointer = System.IntPtr.Zero;
		block.floatPointer = System.IntPtr.Zero;
		block.structPointer = System.IntPtr.Zero;
		if (GetShortData() != null)
		{
			block.count = GetShortData().Length;
			// Sizes are bytes: 2 per short, 4 per float and sizeof(NativeElement) per struct. Four
			// shorts allocate 8 bytes.
			block.shortPointer = System.Runtime.InteropServices.Marshal.AllocHGlobal(GetShortData().Length * 2);
			if (GetShortData().Length != 0)
			{
				GuidHelper.fii(block.shortPointer, GetShortData(), 0, GetShortData().Length);
			}
		}
		if (GetFloatData() != null)
		{
			// Arrays must agree in length. With four shorts and five floats this throws after the
			// short buffer has already been allocated.
			if (block.count >= 0 && block.count != GetFloatData().Length)
			{
				throw new System.InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ObfuscatedStringCache.GetString(667294079), new object[2] { GetFloatData().Length, block.count }));
			}
			block.count = GetFloatData().Length;
			block.floatPointer = System.Runtime.InteropServices.Marshal.AllocHGlobal(GetFloatData().Length * 4);
			if (GetFloatData().Length != 0)
			{
				GuidHelper.fii(block.floatPointer, GetFloatData(), 0, GetFloatData().Length);
			}
		}
		if (GetStructData() != null)
		{
			if (block.count >= 0 && block.count != GetStructData().Length)
			{
				throw new System.InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ObfuscatedStringCache.GetString(667294209), new object[2] { GetStructData().Length, block.count }));
			}
			block.count = GetStructData().Length;
			block.structPointer = System.Runtime.InteropServices.Marshal.AllocHGlobal(GetStructData().Length * sizeof(NativeElement));
			if (GetStructData().Length != 0)
			{
				GuidHelper.fii(block.structPointer, GetStructData(), 0, GetStructData().Length);
			}
		}
		// When all three arrays are null the count stays at -1 and is reported as 0.
		if (block.count < 0)
		{
			block.count = 0;
		}
		// The managed count is overwritten with whatever ToNative settled on.
		count = block.count;
		block.flags = flags;
		block.extra = extraValue;
	}

	/// <summary>
	/// Dispose releases only the object handle. The HGlobal buffers are freed through
	/// ReleaseNative.
	/// </summary>
	public void Dispose()
	{
		if (GetObject() != null)
		{
			GetObject().Dispose();
			SetObject(null);
		}
	}
}
