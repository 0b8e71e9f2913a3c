/// <summary>
/// Exposes an item array together with a SegmentInfo that wraps an array of BufferSlice&lt;T&gt;
/// segments.
/// </summary>
internal sealed class SegmentedBuffer<T>
{
    private readonly T[] _Instances;

    private readonly SegmentedBuffer<T>.SegmentInfo fieldAccessor;

    public SegmentedBuffer<T>.SegmentInfo GetSegmentInfo()
    {
        return fieldAccessor;
    }

    public T[] GetItems()
    {
        return _Instances;
    }

    /// <summary>
    /// SegmentInfo is a struct, so GetSegmentInfo returns a copy, and SetSegments on that copy
    /// leaves the buffer's own value unchanged.
    /// </summary>
    public struct SegmentInfo
    {
        private BufferSlice<T>[] instances;

        [Tag]
        public BufferSlice<T>[] GetSegments()
        {
            return instances;
        }

        public void SetSegments(BufferSlice<T>[] value)
        {
            instances = value;
        }
    }
}
