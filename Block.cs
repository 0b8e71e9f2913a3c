/*
 * One compressed block of the sweep history: a run of traces that share a point count, deflated
 * together. TraceSet names its members FirstIndex and PointCount and the RFESB file code names the
 * same two FirstTrace and SampleCount; both names reach the same values.
 */
internal sealed class Block
{
    /// <summary>Index in the owning list of the first trace the block holds.</summary>
    public int FirstIndex;

    public int TraceCount;

    /// <summary>Points in each trace of the block.</summary>
    public int PointCount;

    /// <summary>Length of the block's data before compression.</summary>
    public int RawLength;

    public byte[] Data;

    public int FirstTrace
    {
        get { return FirstIndex; }
        set { FirstIndex = value; }
    }

    public int SampleCount
    {
        get { return PointCount; }
        set { PointCount = value; }
    }
}
