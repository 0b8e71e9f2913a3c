/*
 * Stack-only view over a run of T elements, described by an optional ValueHolder owner, a pointer
 * and a length. Slices share the owner and move the pointer with MemoryHelpers.Offset, so they
 * never copy data. Copying, equality and ToArray all work by taking a reference to the first
 * element through sch and handing it to MemoryHelpers or ElementComparer.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

[Tag]
internal ref partial struct MemorySpan<T>
{
	public ref struct SpanEnumerator
	{
		private readonly MemorySpan<T> span;

		private int index;

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal SpanEnumerator(MemorySpan<T> span)
		{
			this.span = span;
			// The index starts at -1, one place before the first element.
			index = -1;
		}
	}

	private readonly nint pointer;

	private readonly int length;

	private readonly ValueHolder<T> owner;

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	[CLSCompliant(false)]
	public unsafe MemorySpan(void* ptr, int length)
	{
		// The raw-pointer constructor rejects T whenever MemoryHelpers.IsReferenceOrContainsReferences<T>()
		// returns true.
		if (MemoryHelpers.IsReferenceOrContainsReferences<T>())
		{
			ThrowHelper.pbl(typeof(T));
		}
		if (length < 0)
		{
			ThrowHelper.pbr(ExceptionArgument.start);
		}
		this.length = length;
		// A pointer-built span has no owner, so the pointer alone locates the data.
		owner = null;
		pointer = new System.IntPtr(ptr);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal MemorySpan(ValueHolder<T> owner, nint pointer, int length)
	{
		this.length = length;
		this.owner = owner;
		this.pointer = pointer;
	}

	public int GetLength()
	{
		return length;
	}

	public bool IsEmpty()
	{
		return length == 0;
	}

	public static bool operator !=(MemorySpan<T> a, MemorySpan<T> b)
	{
		return !(a == b);
	}

	[Obsolete("Equals() on Span will always throw an exception. Use == instead.")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public override bool Equals(object obj)
	{
		// Equals and GetHashCode always throw, so these spans cannot be used as dictionary keys or
		// boxed comparands. Use == instead.
		throw new System.NotSupportedException(ExceptionMessages.zbt());
	}

	[Obsolete("GetHashCode() on Span will always throw an exception.")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public override int GetHashCode()
	{
		throw new System.NotSupportedException(ExceptionMessages.zbu());
	}

	public static implicit operator MemorySpan<T>(T[] array)
	{
		return new MemorySpan<T>(array);
	}

	public static implicit operator MemorySpan<T>(ArraySegment<T> segment)
	{
		return new MemorySpan<T>(segment.Array, segment.Offset, segment.Count);
	}

	public static MemorySpan<T> Empty()
	{
		return default(MemorySpan<T>);
	}

	public SpanEnumerator GetEnumerator()
	{
		return new SpanEnumerator(this);
	}

	public void CopyTo(MemorySpan<T> other)
	{
		if (!TryCopyTo(other))
		{
			ThrowHelper.pbn();
		}
	}

	public bool TryCopyTo(MemorySpan<T> other)
	{
		int sourceLength = length;
		int destinationLength = other.length;
		// An empty source succeeds whatever the destination's length, including when the
		// destination is also empty.
		if (IsEmpty())
		{
			return true;
		}
		// The unsigned comparison rejects copies into a shorter destination: a source of 5 into a
		// destination of 4 returns false, and CopyTo turns that into a throw.
		if ((uint)sourceLength > (uint)destinationLength)
		{
			return false;
		}
		ref T reference = ref this.sch();
		ref T reference2 = ref other.sch();
		MemoryHelpers.xin(ref reference2, destinationLength, ref reference, sourceLength);
		return true;
	}

	public static bool operator ==(MemorySpan<T> a, MemorySpan<T> b)
	{
		if (a.length == b.length)
		{
			// Equal lengths alone are not enough; the result then depends on ElementComparer.qmq
			// applied to the two first-element references.
			return ElementComparer.qmq(ref a.sch(), ref b.sch());
		}
		return false;
	}

	public static implicit operator ElementSpan<T>(MemorySpan<T> span)
	{
		return new ElementSpan<T>(span.owner, span.pointer, span.length);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public MemorySpan<T> Slice(int start)
	{
		// Casting to uint makes a negative start look huge, so one comparison catches both
		// negative values and values past the end. For example, -1 becomes 0xFFFFFFFF.
		if ((uint)start > (uint)length)
		{
			ThrowHelper.pbr(ExceptionArgument.start);
		}
		nint slicePointer = MemoryHelpers.Offset<T>(pointer, start);
		int sliceLength = length - start;
		return new MemorySpan<T>(owner, slicePointer, sliceLength);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public MemorySpan<T> Slice(int start, int length)
	{
		// start is checked first, so this.length - start cannot go negative in the second test.
		// With a length of 10, Slice(4, 7) throws because 7 > 6.
		if ((uint)start > (uint)this.length || (uint)length > (uint)(this.length - start))
		{
			ThrowHelper.pbr(ExceptionArgument.start);
		}
		nint slicePointer = MemoryHelpers.Offset<T>(pointer, start);
		return new MemorySpan<T>(owner, slicePointer, length);
	}

	public T[] ToArray()
	{
		if (length == 0)
		{
			// An empty span returns the shared cached empty array instead of allocating a new one.
			return MemoryHelpers.TypeCache<T>.EmptyArray;
		}
		T[] array = new T[length];
		CopyTo(array);
		return array;
	}

	internal ValueHolder<T> GetOwner()
	{
		return owner;
	}

	internal nint GetPointer()
	{
		return pointer;
	}
}
