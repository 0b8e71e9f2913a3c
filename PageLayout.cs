/*
 * The summary page of a chart frame: up to capacity rows, one for each trace added, each the
 * trace's levels placed in the page's level window (0 at the floor, 1 at the ceiling, clamped)
 * and multiplied by the ratio. An empty row (null) stands for a trace slot left blank. Rows past
 * the capacity are dropped; EndPage ends the page, after which nothing more is added.
 */
using System;
using System.Collections.Generic;

internal sealed class PageLayout
{
    private readonly ushort capacity;

    private readonly List<float[]> rows = new List<float[]>();

    private double floor;

    private double ceiling;

    private bool complete;

    public PageLayout(ushort capacity)
    {
        this.capacity = capacity;
    }

    /// <summary>Sets the level window.</summary>
    public void SetLevelWindow(double floor, double ceiling)
    {
        this.floor = floor;
        this.ceiling = ceiling;
    }

    /// <summary>Adds a blank row.</summary>
    public void AddBlankRow()
    {
        AddRow(null);
    }

    public void AddTrace(SignalProfile trace, bool applyCalibration, double ratio)
    {
        float[] row = new float[trace.GetLength()];
        double range = ceiling - floor;
        for (ushort point = 0; point < row.Length; point++)
        {
            double level = trace.GetLevelCorrected(point, null, applyCalibration);
            double place = range > 0 ? (level - floor) / range : 0;
            row[point] = (float)(Math.Max(0, Math.Min(1, place)) * ratio);
        }
        AddRow(row);
    }

    /// <summary>Ends the page.</summary>
    public void EndPage()
    {
        complete = true;
    }

    public List<float[]> GetRows()
    {
        return rows;
    }

    private void AddRow(float[] row)
    {
        if (!complete && rows.Count < capacity)
        {
            rows.Add(row);
        }
    }
}
