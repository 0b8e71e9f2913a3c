/*
 * A line on the chart in pixel coordinates: its first point, and the rest in drawing order.
 */
using SharpDX.Mathematics.Interop;

internal sealed class PolyLine
{
    public readonly RawVector2 First;

    public readonly RawVector2[] Rest;

    public PolyLine(RawVector2[] rest, RawVector2 first)
    {
        this.Rest = rest;
        this.First = first;
    }

    /// <summary>The number of segments, one for each point after the first.</summary>
    public int GetSegmentCount()
    {
        return Rest.Length;
    }
}
