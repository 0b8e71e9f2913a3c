/*
 * A stack-only view of length elements of T. It is addressed either by a raw pointer, with owner
 * null, or by an owner plus a byte offset. Slicing never copies: it moves the offset with
 * MemoryHelpers.Offset and builds a new view through the internal constructor, which does no
 * checks, so all bounds checks happen before that call. CopyTo and ToArray read through
 * GetReference. Equality compares position and length, not contents.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

[Tag]
internal ref partial struct ElementSpan<T>
{
    private readonly ValueHolder<T> owner;

    private readonly IntPtr byteOffset;

    private readonly int length;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [CLSCompliant(false)]
    public unsafe ElementSpan(void* pointer, int length)
    {
        // T is checked with IsReferenceOrContainsReferences before any field is set; a negative length throws,
        // naming the start argument.
        if (MemoryHelpers.IsReferenceOrContainsReferences<T>())
        {
            ThrowHelper.ThrowInvalidType(typeof(T));
        }
        if (length < 0)
        {
            ThrowHelper.ThrowArgumentOutOfRange(ExceptionArgument.start);
        }
        this.length = length;
        this.owner = null;
        this.byteOffset = new IntPtr(pointer);
    }

    /// <summary>
    /// Performs no checks, so callers such as Slice must already have validated the offset and
    /// length.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal ElementSpan(ValueHolder<T> owner, IntPtr byteOffset, int length)
    {
        this.length = length;
        this.owner = owner;
        this.byteOffset = byteOffset;
    }

    public int Length()
    {
        return this.length;
    }

    public bool IsEmpty()
    {
        return this.length == 0;
    }

    public static bool operator !=(ElementSpan<T> left, ElementSpan<T> right)
    {
        return !(left == right);
    }

    [Obsolete("Equals() on ReadOnlySpan will always throw an exception. Use == instead.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override bool Equals(object obj)
    {
        throw new NotSupportedException(ExceptionMessages.GetEqualsNotSupported());
    }

    [Obsolete("GetHashCode() on ReadOnlySpan will always throw an exception.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override int GetHashCode()
    {
        throw new NotSupportedException(ExceptionMessages.GetHashCodeNotSupported());
    }

    public static implicit operator ElementSpan<T>(T[] array)
    {
        return new ElementSpan<T>(array);
    }

    public static implicit operator ElementSpan<T>(ArraySegment<T> segment)
    {
        return new ElementSpan<T>(segment.Array, segment.Offset, segment.Count);
    }

    /// <summary>
    /// The default value has a null owner, a zero offset and a zero length.
    /// </summary>
    public static ElementSpan<T> Empty()
    {
        return default(ElementSpan<T>);
    }

    public ElementSpan<T>.Enumerator2 GetEnumerator()
    {
        return new ElementSpan<T>.Enumerator2(this);
    }

    public void CopyTo(MemorySpan<T> destination)
    {
        if (!this.TryCopyTo(destination))
        {
            ThrowHelper.ThrowDestinationTooShort();
        }
    }

    public bool TryCopyTo(MemorySpan<T> destination)
    {
        int count = this.length;
        int destinationLength = destination.GetLength();
        // An empty source succeeds even when the destination is shorter or empty.
        if (count == 0)
        {
            return true;
        }
        // This is an unsigned comparison. For example, copying 5 elements into a destination of 3
        // returns false, and CopyTo then throws.
        if ((uint)count > (uint)destinationLength)
        {
            return false;
        }
        ref T source = ref this.GetReference();
        ref T target = ref destination.GetReference();
        MemoryHelpers.Copy<T>(ref target, destinationLength, ref source, count);
        return true;
    }

    public static bool operator ==(ElementSpan<T> left, ElementSpan<T> right)
    {
        // Two views are equal only when they start at the same element and have the same length;
        // equal contents at different addresses compare unequal.
        return left.length == right.length && ElementComparer.AreSame<T>(ref left.GetReference(), ref right.GetReference());
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ElementSpan<T> Slice(int start)
    {
        // The cast to uint turns a negative start into a huge value, so one test rejects both
        // negative starts and starts past the end. A start equal to length gives an empty view;
        // for example, length 10 with Slice(4) gives length 6.
        if ((uint)start > (uint)this.length)
        {
            ThrowHelper.ThrowArgumentOutOfRange(ExceptionArgument.start);
        }
        IntPtr newOffset = MemoryHelpers.Offset<T>(this.byteOffset, start);
        int newLength = this.length - start;
        return new ElementSpan<T>(this.owner, newOffset, newLength);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ElementSpan<T> SliceWithLength(int start, int sliceLength)
    {
        // The second test is reached only once start is known to be in range, so length minus
        // start cannot be negative. For example, length 10, start 4 and sliceLength 7 fails
        // because only 6 elements remain.
        if ((uint)start > (uint)this.length || (uint)sliceLength > (uint)(this.length - start))
        {
            ThrowHelper.ThrowArgumentOutOfRange(ExceptionArgument.start);
        }
        IntPtr newOffset = MemoryHelpers.Offset<T>(this.byteOffset, start);
        return new ElementSpan<T>(this.owner, newOffset, sliceLength);
    }

    public T[] ToArray()
    {
        if (this.length == 0)
        {
            // Empty views return a shared cached array, so callers cannot count on getting a fresh
            // instance.
            return MemoryHelpers.TypeCache<T>.EmptyArray;
        }
        T[] array = new T[this.length];
        this.CopyTo(array);
        return array;
    }

    internal ValueHolder<T> GetOwner()
    {
        return this.owner;
    }

    internal IntPtr GetPointer()
    {
        return this.byteOffset;
    }

    public ref struct Enumerator2
    {
        private readonly ElementSpan<T> span;

        private int index;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal Enumerator2(ElementSpan<T> span)
        {
            this.span = span;
            // The index starts one position before the first element.
            this.index = -1;
        }
    }
}
