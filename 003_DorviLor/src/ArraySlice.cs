/*
 * ArraySlice is a bounds-checked view of part of a T0[], a char string or a
 * SegmentedBufferBase<T0>, all held in one object field. The high bit of _start marks a buffer
 * source, and the high bit of _length is a flag that slicing carries along. Length reads mask both
 * off. Copying, content comparison and ToArray go through ToBufferSlice, while Equals and SameAs
 * compare only the source, start and raw length.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;

[Tag]
internal partial struct ArraySlice<T0>
{
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public ArraySlice(T0[] array)
	{
		// A null array gives the empty default slice rather than throwing.
		if (array == null)
		{
			this = default(ArraySlice<T0>);
			return;
		}
		// For reference element types, a covariant array such as a string[] passed as object[] is
		// rejected here, so writes through the slice can't store the wrong element type.
		if (default(T0) == null && array.GetType() != typeof(T0[]))
		{
			ThrowHelper.ThrowArrayTypeMismatch();
		}
		this._source = array;
		this._start = 0;
		this._length = array.Length;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal ArraySlice(T0[] array, int start)
	{
		if (array == null)
		{
			// A null array is accepted only with a zero start, which again gives the empty slice.
			if (start != 0)
			{
				ThrowHelper.ThrowArgumentOutOfRange();
			}
			this = default(ArraySlice<T0>);
			return;
		}
		if (default(T0) == null && array.GetType() != typeof(T0[]))
		{
			ThrowHelper.ThrowArrayTypeMismatch();
		}
		// The unsigned cast also catches negative values: start -1 becomes 4294967295, which is
		// larger than any length.
		if ((uint)start > (uint)array.Length)
		{
			ThrowHelper.ThrowArgumentOutOfRange();
		}
		this._source = array;
		this._start = start;
		this._length = array.Length - start;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public ArraySlice(T0[] array, int start, int length)
	{
		if (array == null)
		{
			if (start != 0 || length != 0)
			{
				ThrowHelper.ThrowArgumentOutOfRange();
			}
			this = default(ArraySlice<T0>);
			return;
		}
		if (default(T0) == null && array.GetType() != typeof(T0[]))
		{
			ThrowHelper.ThrowArrayTypeMismatch();
		}
		// With 10 elements and start 4, at most 6 fit, so length 7 fails because 7 > 6.
		if ((uint)start > (uint)array.Length || (uint)length > (uint)(array.Length - start))
		{
			ThrowHelper.ThrowArgumentOutOfRange();
		}
		this._source = array;
		this._start = start;
		this._length = length;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal ArraySlice(SegmentedBufferBase<T0> buffer, int length)
	{
		if (length < 0)
		{
			ThrowHelper.ThrowArgumentOutOfRange();
		}
		this._source = buffer;
		// int.MinValue sets only the high bit, marking the source as a buffer with offset 0.
		this._start = int.MinValue;
		this._length = length;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal ArraySlice(SegmentedBufferBase<T0> buffer, int start, int length)
	{
		if (length < 0 || start < 0)
		{
			ThrowHelper.ThrowArgumentOutOfRange();
		}
		this._source = buffer;
		// ORing in the high bit keeps the non-negative start in the low 31 bits and tags the slice
		// as buffer-backed.
		this._start = (start | int.MinValue);
		this._length = length;
	}

	/// <summary>
	/// Does no checks, so callers must pass already-tagged start and length values.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal ArraySlice(object source, int start, int length)
	{
		this._source = source;
		this._start = start;
		this._length = length;
	}

	public static implicit operator ArraySlice<T0>(T0[] array)
	{
		return new ArraySlice<T0>(array);
	}

	public static implicit operator ArraySlice<T0>(ArraySegment<T0> segment)
	{
		return new ArraySlice<T0>(segment.Array, segment.Offset, segment.Count);
	}

	public static ArraySlice<T0> Empty()
	{
		return default(ArraySlice<T0>);
	}

	public int Length()
	{
		// Masks off the high flag bit so that callers see only the element count.
		return this._length & int.MaxValue;
	}

	public bool IsEmpty()
	{
		return (this._length & int.MaxValue) == 0;
	}

	public override string ToString()
	{
		if (typeof(T0) == typeof(char))
		{
			string text = this._source as string;
			if (text == null)
			{
				// Any other source is turned into a buffer slice, which builds the text.
				return this.ToBufferSlice().ToString();
			}
			// A string source uses _start directly as the character offset.
			return text.Substring(this._start, this._length & int.MaxValue);
		}
		string format = ObfuscatedStringCache.GetString(667272637);
		Type type = typeof(T0);
		return string.Format(format, type.Name, this._length & int.MaxValue);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public ArraySlice<T0> Slice(int start)
	{
		int rawLength = this._length;
		int count = rawLength & int.MaxValue;
		if ((uint)start > (uint)count)
		{
			ThrowHelper.ThrowArgumentOutOfRange(ExceptionArgument.start);
		}
		// Because start is at most the count, subtracting it from the raw length leaves the flag
		// bit in place. Adding it to _start keeps a buffer tag.
		return new ArraySlice<T0>(this._source, this._start + start, rawLength - start);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public ArraySlice<T0> Slice(int start, int length)
	{
		int rawLength = this._length;
		int count = rawLength & int.MaxValue;
		if ((uint)start > (uint)count || (uint)length > (uint)(count - start))
		{
			ThrowHelper.ThrowArgumentOutOfRange();
		}
		// The new length has no flag bit, so the flag from the current raw length is ORed back in.
		return new ArraySlice<T0>(this._source, this._start + start, length | (rawLength & int.MinValue));
	}

	public void CopyTo(ArraySlice<T0> destination)
	{
		this.ToBufferSlice().CopyTo(destination.ToBufferSlice());
	}

	public bool ContentEquals(ArraySlice<T0> other)
	{
		return this.ToBufferSlice().SequenceEqual(other.ToBufferSlice());
	}

	public T0[] ToArray()
	{
		return this.ToBufferSlice().ToArray();
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public override bool Equals(object obj)
	{
		if (obj is BufferSlice<T0>)
		{
			return ((BufferSlice<T0>)obj).EqualsSlice(this);
		}
		if (obj is ArraySlice<T0>)
		{
			ArraySlice<T0> other = (ArraySlice<T0>)obj;
			// SameAs compares identity, not contents, so two slices with equal elements over
			// different arrays are unequal here. ContentEquals compares the elements.
			return this.SameAs(other);
		}
		return false;
	}

	public bool SameAs(ArraySlice<T0> other)
	{
		return this._source == other._source && this._start == other._start && this._length == other._length;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public override int GetHashCode()
	{
		if (this._source == null)
		{
			// The empty default slice hashes to 0.
			return 0;
		}
		int sourceHash = this._source.GetHashCode();
		int value = this._start;
		int startHash = value.GetHashCode();
		value = this._length;
		return ArraySlice<T0>.CombineHash(sourceHash, startHash, value.GetHashCode());
	}

	private static int CombineHash(int first, int second)
	{
		// Multiplies first by 33 and XORs in second: first 1 and second 2 give 33 ^ 2 = 35.
		return (first << 5) + first ^ second;
	}

	private static int CombineHash(int first, int second, int third)
	{
		return ArraySlice<T0>.CombineHash(ArraySlice<T0>.CombineHash(first, second), third);
	}

	private readonly object _source;

	private readonly int _start;

	private readonly int _length;
}
