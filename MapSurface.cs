/*
 * The marker overlay of a chart frame: the marker lines, the frequency and the levels each marker
 * reads, the marker table's text rows, and the text over the peak marker, each with a getter and a
 * setter. The static members build the texts the overlay shows and test whether a frequency lies on
 * the chart. Dispose releases the texts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

internal sealed class MapSurface : IDisposable
{
    private List<float[]> levels;

    private List<double> frequencies;

    private List<PlotTrace> markers;

    private List<TextLabel> rows;

    private TextLabel peakText;

    public List<float[]> GetLevels()
    {
        return levels;
    }

    public void SetLevels(List<float[]> value)
    {
        levels = value;
    }

    public List<double> GetFrequencies()
    {
        return frequencies;
    }

    public void SetFrequencies(List<double> value)
    {
        frequencies = value;
    }

    public List<PlotTrace> GetMarkers()
    {
        return markers;
    }

    public void SetMarkers(List<PlotTrace> value)
    {
        markers = value;
    }

    public List<TextLabel> GetRows()
    {
        return rows;
    }

    public void SetRows(List<TextLabel> value)
    {
        rows = value;
    }

    public TextLabel GetPeakText()
    {
        return peakText;
    }

    public void SetPeakText(TextLabel value)
    {
        peakText = value;
    }

    /// <summary>
    /// The text of a marker: its name, or its track number counted from 1 when it has none; then
    /// the frequency when showFrequency is set, and the level converted from dBm into format
    /// unless it is NaN. A disabled marker has no text.
    /// </summary>
    public static string FormatMarkerText(ushort track, float level, TraceData.AmplitudeUnit format, string name, bool showFrequency, double frequency, TrackSettings.TrackMode mode)
    {
        if (mode == TrackSettings.TrackMode.DISABLED)
        {
            return string.Empty;
        }
        StringBuilder text = new StringBuilder(string.IsNullOrEmpty(name) ? (track + 1).ToString(CultureInfo.InvariantCulture) : name);
        if (showFrequency)
        {
            text.Append(Environment.NewLine).Append(frequency.ToString("0.000", CultureInfo.InvariantCulture));
        }
        if (!float.IsNaN(level))
        {
            text.Append(Environment.NewLine).Append(TraceData.ConvertUnit(TraceData.AmplitudeUnit.Dbm, level, format).ToString(TraceData.GetUnitSymbol(format))).Append(TraceData.GetUnitName(format));
        }
        return text.ToString();
    }

    /// <summary>The heading of a track in the marker table: its number counted from 1 and its frequency.</summary>
    public static string FormatTrackHeading(double frequency, ushort track)
    {
        return (track + 1).ToString(CultureInfo.InvariantCulture) + " " + frequency.ToString("0.000", CultureInfo.InvariantCulture);
    }

    /// <summary>The start of a marker table row: the trace kind it reads.</summary>
    public static string FormatRowStart(TraceData.Mode mode)
    {
        return mode.ToString() + " ";
    }

    /// <summary>Whether frequency lies from low to high, both included.</summary>
    public static bool IsInRange(double frequency, double low, double high)
    {
        return frequency >= low && frequency <= high;
    }

    public void Dispose()
    {
        peakText?.Dispose();
        peakText = null;
        if (rows != null)
        {
            rows.ForEach(row => row.Dispose());
        }
        if (markers != null)
        {
            markers.ForEach(marker => marker.Dispose());
        }
    }
}
