/*
 * A route on the chart: a line of points, each a frequency (X) and a level (Y), in the order they
 * were added. A trace crosses the route where, inside the route's frequency span, its level lies
 * above the route (or below it, for a lower route) at the same frequency; the route's level
 * between two of its points is read on the straight line joining them.
 */
using System.Collections.Generic;
using SharpDX.Mathematics.Interop;

internal sealed class PointSeries
{
    private readonly List<RawVector2> points = new List<RawVector2>();

    public void AddPoint(double frequency, float level)
    {
        points.Add(new RawVector2((float)frequency, level));
    }

    public int GetCount()
    {
        return points.Count;
    }

    public List<RawVector2> GetPoints()
    {
        return points;
    }

    /// <summary>The points whose frequency lies from start to end, both included.</summary>
    public List<RawVector2> GetPointsInRange(double start, double end)
    {
        return points.FindAll(point => point.X >= start && point.X <= end);
    }

    /// <summary>
    /// Whether any of the trace points lies above the route (above true) or below it (above
    /// false), counting only points inside the route's frequency span.
    /// </summary>
    public bool HasCrossing(List<RawVector2> trace, bool above)
    {
        foreach (RawVector2 point in trace)
        {
            float level;
            if (TryGetLevel(point.X, out level) && (above ? point.Y > level : point.Y < level))
            {
                return true;
            }
        }
        return false;
    }

    public PointSeries Clone()
    {
        PointSeries copy = new PointSeries();
        copy.points.AddRange(points);
        return copy;
    }

    private bool TryGetLevel(float frequency, out float level)
    {
        for (int index = 1; index < points.Count; index++)
        {
            RawVector2 from = points[index - 1];
            RawVector2 to = points[index];
            if (frequency >= from.X && frequency <= to.X)
            {
                level = to.X == from.X ? to.Y : from.Y + (to.Y - from.Y) * (frequency - from.X) / (to.X - from.X);
                return true;
            }
        }
        if (points.Count == 1 && points[0].X == frequency)
        {
            level = points[0].Y;
            return true;
        }
        level = 0f;
        return false;
    }
}
