/*
 * Base for buffers that expose their data as slices. Derived types supply the source memory, the
 * chunks, unpinning and disposal, and this class builds ArraySlice views over itself. Disposal is
 * reachable only through IDisposable, and it routes to Dispose(true).
 */
using System;
using System.Runtime.CompilerServices;

internal abstract class SegmentedBufferBase<T> : ItemResult<T>, IDisposable, ww
{
    public abstract MemorySpan<T> GetSource();

    public abstract boy GetChunk(int index = 0);

    public abstract void Unpin();

    protected abstract void Dispose(bool disposing);

    public virtual ArraySlice<T> CreateView
    {
        get { return new ArraySlice<T>(this, GetSource().GetLength()); }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    protected ArraySlice<T> CreateSlice(int length)
    {
        return new ArraySlice<T>(this, length);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    protected ArraySlice<T> CreateSlice(int start, int length)
    {
        return new ArraySlice<T>(this, start, length);
    }

    /// <summary>
    /// By default no array segment is available. A derived type that has one overrides this and
    /// returns true.
    /// </summary>
    protected internal virtual bool TryGetSegment(out ArraySegment<T> segment)
    {
        segment = default(ArraySegment<T>);
        return false;
    }

    void IDisposable.Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
