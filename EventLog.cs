/*
 * The live sweep that is being received: a SignalProfile that the device fills from its start, of
 * which only the first GetValidPointCount points hold data yet. The reader configures it for each
 * new sweep layout and appends the bytes of the frame still arriving; the controller also locks
 * on it.
 */
using System;

internal class EventLog : SignalProfile
{
    private ushort validPointCount;

    public EventLog()
    {
    }

    public ushort GetValidPointCount()
    {
        return validPointCount;
    }

    /// <summary>Marks how many points hold data; 0 empties the sweep.</summary>
    public void SetCount(ushort count)
    {
        validPointCount = Math.Min(count, length);
    }

    /// <summary>
    /// Lays the sweep out afresh: start shifted by the frequency offset and clamped at zero, as
    /// the reader places complete sweeps, the step and the point count, with every point unset.
    /// </summary>
    public void ConfigureSweep(double startMhz, double stepMhz, ushort points, double frequencyOffset)
    {
        StartX = Math.Round(Math.Max(0d, startMhz + frequencyOffset), 3);
        StepX = Math.Round(stepMhz, 6);
        length = points;
        SetSamples(new short[length]);
        ClearSamples(length);
        validPointCount = 0;
    }

    /// <summary>
    /// Decodes the bytes received so far of the frame still arriving, first piece then second, as
    /// complete frames are decoded, and counts them as the valid points. Bytes past the sweep's
    /// length are left out.
    /// </summary>
    public void AppendTrace(ReadOnlyMemory<byte> first, ReadOnlyMemory<byte>? second, float offsetDb, out string message, TraceData.InputAttenuation attenuation)
    {
        message = string.Empty;
        try
        {
            SetOffset(offsetDb);
            if (first.Length > length)
            {
                first = first.Slice(0, length);
            }
            if (second.HasValue && first.Length + second.Value.Length > length)
            {
                second = second.Value.Slice(0, length - first.Length);
            }
            ProcessFrame(first, second, 0, false, attenuation);
            validPointCount = (ushort)(first.Length + (second.HasValue ? second.Value.Length : 0));
        }
        catch (Exception ex)
        {
            message = ex.ToString();
        }
    }

    /// <summary>
    /// A snapshot of the sweep as it stands: its layout, samples, timestamp and valid count, which
    /// later points arriving in this sweep do not change.
    /// </summary>
    public EventLog Snapshot()
    {
        EventLog copy = new EventLog();
        copy.StartX = StartX;
        copy.StepX = StepX;
        copy.length = length;
        short[] samples = GetSamples();
        copy.SetSamples(samples == null ? null : (short[])samples.Clone());
        copy.SetTimestamp(GetTimestamp());
        copy.validPointCount = validPointCount;
        return copy;
    }
}
