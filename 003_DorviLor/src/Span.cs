/*
 * Describes a read-only run of T that may lie in one array, in one string of chars, or across a
 * chain of StateNode segments. Start and end are two ObjectKey positions, each an object plus an
 * int index. Constructors validate their input and tag the index bits through IntegerConversions
 * helpers, and GetSegmentIndex masks off the top bit to recover the plain index. Slicing and
 * offset lookups go through Seek, which stays in the start object when it can and otherwise walks
 * the segments with SeekMultiSegment. Enumerator2 and TryGet hand out the buffers one at a time.
 */
using System;
using System.Runtime.CompilerServices;

internal readonly partial struct Span<T>
{
	/// <summary>
	/// Captures the span and begins at its start position with an empty current buffer; GetCurrent
	/// returns that buffer without moving.
	/// </summary>
	public struct Enumerator2
	{
		private readonly Span<T> sequence;

		private ObjectKey nextPosition;

		private BufferSlice<T> current;

		public Enumerator2(in Span<T> span)
		{
			current = default(BufferSlice<T>);
			nextPosition = span.GetStart();
			sequence = span;
		}

		public BufferSlice<T> GetCurrent()
		{
			return current;
		}
	}

	/// <summary>
	/// Shared empty instance built over the cached empty array, so both of its positions point into
	/// the same zero-length array.
	/// </summary>
	public static readonly Span<T> Empty = new Span<T>(MemoryHelpers.TypeCache<T>.EmptyArray);

	private readonly ObjectKey startPosition;

	private readonly ObjectKey endPosition;

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private Span(object startObject, int startIndex, object endObject, int endIndex)
	{
		startPosition = new ObjectKey(startObject, startIndex);
		endPosition = new ObjectKey(endObject, endIndex);
	}

	public Span(StateNode<T> startSegment, int startIndex, StateNode<T> endSegment, int endIndex)
	{
		// Rejects null segments, a start segment whose sequence number is greater than the end
		// segment's, indices past either store's length, and an end before the start within one
		// segment. The uint casts turn a negative index into a huge value, so it fails the length
		// test too.
		if (startSegment == null || endSegment == null || ((object)startSegment != endSegment && startSegment.GetSequence() > endSegment.GetSequence()) || (uint)startSegment.GetStore().Length() < (uint)startIndex || (uint)endSegment.GetStore().Length() < (uint)endIndex || ((object)startSegment == endSegment && endIndex < startIndex))
		{
			ThrowHelper.pct(startSegment, startIndex, endSegment);
		}
		startPosition = new ObjectKey(startSegment, IntegerConversions.CopyValue(startIndex));
		endPosition = new ObjectKey(endSegment, IntegerConversions.CopyValueB(endIndex));
	}

	public Span(T[] array)
	{
		if (array == null)
		{
			ThrowHelper.pbh(ExceptionArgument.array);
		}
		startPosition = new ObjectKey(array, IntegerConversions.CopyValueC(0));
		endPosition = new ObjectKey(array, IntegerConversions.SetSignBit(array.Length));
	}

	public Span(T[] array, int start, int length)
	{
		// The same unsigned test applies to arrays. For an array of length 10 and start 4, a
		// length of 7 fails because 7 > 10 - 4 = 6, and a start of -1 becomes 4294967295 and fails
		// the first test.
		if (array == null || (uint)start > (uint)array.Length || (uint)length > (uint)(array.Length - start))
		{
			ThrowHelper.pct(array, start);
		}
		startPosition = new ObjectKey(array, IntegerConversions.CopyValueC(start));
		endPosition = new ObjectKey(array, IntegerConversions.SetSignBit(start + length));
	}

	public Span(BufferSlice<T> slice)
	{
		SegmentedBufferBase<T> buffer;
		int bufferStart;
		int bufferLength;
		// Three sources are tried in order: a segmented buffer, then a plain array segment, then a
		// string, but only when T is char. Anything else throws.
		if (bot.zae(slice, out buffer, out bufferStart, out bufferLength))
		{
			startPosition = new ObjectKey(buffer, IntegerConversions.SetSignBitB(bufferStart));
			endPosition = new ObjectKey(buffer, IntegerConversions.CopyValueD(bufferStart + bufferLength));
			return;
		}
		ArraySegment<T> segment;
		if (bot.zad(slice, out segment))
		{
			T[] array = segment.Array;
			int offset = segment.Offset;
			startPosition = new ObjectKey(array, IntegerConversions.CopyValueC(offset));
			endPosition = new ObjectKey(array, IntegerConversions.SetSignBit(offset + segment.Count));
		}
		else if (typeof(T) == typeof(char))
		{
			BufferSlice<char> chars = (BufferSlice<char>)(object)slice;
			if (!bot.zag(chars, out var text, out var textStart, out var textLength))
			{
				ThrowHelper.pbx();
			}
			startPosition = new ObjectKey(text, IntegerConversions.SetSignBitC(textStart));
			endPosition = new ObjectKey(text, IntegerConversions.SetSignBitD(textStart + textLength));
		}
		else
		{
			// The fields are still assigned after the throw call so that every path sets them, as
			// a struct constructor requires.
			ThrowHelper.pbx();
			startPosition = default(ObjectKey);
			endPosition = default(ObjectKey);
		}
	}

	public long GetLength()
	{
		return ComputeLength();
	}

	public bool IsEmpty()
	{
		return GetLength() == 0L;
	}

	public BufferSlice<T> AsMemory()
	{
		return GetFirstBuffer();
	}

	public ObjectKey GetStart()
	{
		return startPosition;
	}

	public ObjectKey GetEnd()
	{
		return endPosition;
	}

	public Span<T> Slice(int start, int length)
	{
		return Slice((long)start, (long)length);
	}

	public Span<T> Slice(int start, ObjectKey end)
	{
		return Slice((long)start, end);
	}

	public Span<T> Slice(ObjectKey start, int length)
	{
		return Slice(start, (long)length);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public Span<T> Slice(ObjectKey start, ObjectKey end)
	{
		// Both positions are bounds-checked with their top bit cleared before the slice is built.
		BoundsCheck((uint)GetSegmentIndex(in start), start.GetKey(), (uint)GetSegmentIndex(in end), end.GetKey());
		return SliceCore(in start, in end);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public Span<T> Slice(ObjectKey start)
	{
		BoundsCheck(in start);
		return SliceCore(in start, in endPosition);
	}

	public Span<T> Slice(long start)
	{
		if (start < 0)
		{
			ThrowHelper.pcv(start);
		}
		// Zero needs no seek, so the span is returned unchanged.
		if (start == 0L)
		{
			return this;
		}
		ObjectKey begin = Seek(in startPosition, in endPosition, start, ExceptionArgument.start);
		return SliceCore(in begin, in endPosition);
	}

	public Enumerator2 GetEnumerator()
	{
		return new Enumerator2(in this);
	}

	public ObjectKey GetOffset(long offset)
	{
		return GetOffset(offset, startPosition);
	}

	public ObjectKey GetOffset(long offset, ObjectKey origin)
	{
		if (offset < 0)
		{
			ThrowHelper.pch();
		}
		return Seek(in origin, in endPosition, offset, ExceptionArgument.offset);
	}

	/// <summary>
	/// The return value comes from TryGetCore whatever advance is; advance only decides whether
	/// position moves on to the next position.
	/// </summary>
	public bool TryGet(ref ObjectKey position, out BufferSlice<T> memory, bool advance)
	{
		ObjectKey next;
		bool result = TryGetCore(in position, out memory, out next);
		if (advance)
		{
			position = next;
		}
		return result;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private ObjectKey Seek(in ObjectKey start, in ObjectKey end, long offset, ExceptionArgument argument)
	{
		int startIndex = GetSegmentIndex(in start);
		object startObject = start.GetKey();
		int endIndex = GetSegmentIndex(in end);
		object endObject = end.GetKey();
		if (startObject != endObject)
		{
			StateNode<T> segment = (StateNode<T>)startObject;
			int remaining = segment.GetStore().Length() - startIndex;
			// Equal is enough to leave the segment, so an offset that exactly reaches its end
			// lands at index 0 of the next segment. Example: a segment of length 8 at index 3
			// leaves 5 items; offset 2 gives index 5 here, while offset 5 asks for 0 further on.
			if (remaining <= offset)
			{
				if (remaining < 0)
				{
					ThrowHelper.pcf();
				}
				return SeekMultiSegment(segment.GetNext(), endObject, endIndex, offset - remaining, argument);
			}
		}
		else if (endIndex - startIndex < offset)
		{
			// Within one object the offset may reach endIndex exactly but may not go beyond it.
			ThrowHelper.pbr(argument);
		}
		return new ObjectKey(startObject, startIndex + (int)offset);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static ObjectKey SeekMultiSegment(StateNode<T> segment, object endObject, int endIndex, long offset, ExceptionArgument argument)
	{
		// Each whole segment before the end object is skipped by subtracting its length. The first
		// segment longer than the remaining offset holds the position.
		while (segment != null && (object)segment != endObject)
		{
			BufferSlice<T> memory = segment.GetStore();
			int length = memory.Length();
			if (length > offset)
			{
				return new ObjectKey(segment, (int)offset);
			}
			offset -= length;
			segment = segment.GetNext();
		}
		// Running out of segments, or landing in the end segment past endIndex, means the offset
		// went beyond the span's end.
		if (segment == null || endIndex < offset)
		{
			ThrowHelper.pbr(argument);
		}
		return new ObjectKey(segment, (int)offset);
	}

	/// <summary>
	/// Works like the cross-segment branch of Seek but uses a strict comparison, and it reports
	/// overruns against the length argument.
	/// </summary>
	private static ObjectKey SeekFromSegment(StateNode<T> segment, object startObject, int startIndex, object endObject, int endIndex, long offset)
	{
		BufferSlice<T> memory = segment.GetStore();
		int remaining = memory.Length() - startIndex;
		if (remaining > offset)
		{
			return new ObjectKey(startObject, startIndex + (int)offset);
		}
		if (remaining < 0)
		{
			ThrowHelper.pcf();
		}
		return SeekMultiSegment(segment.GetNext(), endObject, endIndex, offset - remaining, ExceptionArgument.length);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static int GetSegmentIndex(in ObjectKey position)
	{
		// The top bit carries a tag set by the constructors, so only the low 31 bits are the
		// index.
		return position.GetIndex() & 0x7FFFFFFF;
	}

	/// <summary>
	/// A single unsigned compare checks start &lt;= value &lt;= end when start &lt;= end. With
	/// start 5 and end 10, value 3 gives 3 - 5, which wraps to 4294967294 and exceeds 5, so the
	/// value is out of range.
	/// </summary>
	private static bool InRange(uint value, uint start, uint end)
	{
		return value - start <= end - start;
	}

	private static bool InRange(ulong value, ulong start, ulong end)
	{
		return value - start <= end - start;
	}
}
