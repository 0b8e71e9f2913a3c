/*
 * One chart frame of traces in pixel coordinates: the x position of every point and, for each
 * trace kind (live, average, maximum, minimum, max-hold), its row of y positions, or null where
 * that kind is not shown; with the chart's bottom edge and the spacing the frame was laid out
 * with. GetLines gives each row as a line, or null for a row that is not shown.
 */
using SharpDX.Mathematics.Interop;

internal sealed class ActiveSource
{
    public readonly float Bottom;

    public readonly float Spacing;

    private readonly float[] x;

    private readonly float[][] y;

    public ActiveSource(float[] x, float[][] y, float bottom, float spacing)
    {
        this.x = x;
        this.y = y;
        this.Bottom = bottom;
        this.Spacing = spacing;
    }

    public PolyLine[] GetLines()
    {
        PolyLine[] lines = new PolyLine[y.Length];
        for (int row = 0; row < y.Length; row++)
        {
            float[] levels = y[row];
            if (levels == null || levels.Length == 0)
            {
                continue;
            }
            RawVector2[] rest = new RawVector2[levels.Length - 1];
            for (int point = 1; point < levels.Length; point++)
            {
                rest[point - 1] = new RawVector2(x[point], levels[point]);
            }
            lines[row] = new PolyLine(rest, new RawVector2(x[0], levels[0]));
        }
        return lines;
    }
}
