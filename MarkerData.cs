/*
 * One channel-power marker, as the chart host configures it: its readings (each a centre, a width
 * and a label), whether its band is filled, its colour, the outline shape (1 is the bracket, any
 * other value the rounded frame) and its signal class, which picks the outline's dash pattern.
 */
using System.Collections.Generic;
using System.Drawing;

internal sealed class MarkerData
{
    public enum SignalClass
    {
        Solid,
        Dashed,
        Dotted,
        DashDot
    }

    private readonly List<Reading> readings;

    private readonly bool fillBackground;

    private readonly Color color;

    private readonly ushort shapeKind;

    private readonly SignalClass signalClass;

    public MarkerData(List<Reading> readings, bool fillBackground, Color color, ushort shapeKind, SignalClass signalClass)
    {
        this.readings = readings;
        this.fillBackground = fillBackground;
        this.color = color;
        this.shapeKind = shapeKind;
        this.signalClass = signalClass;
    }

    public List<Reading> GetReadings()
    {
        return readings;
    }

    public bool IsBackgroundFilled()
    {
        return fillBackground;
    }

    public Color GetColor()
    {
        return color;
    }

    public ushort GetShapeKind()
    {
        return shapeKind;
    }

    public int GetSignalClass()
    {
        return (int)signalClass;
    }
}
