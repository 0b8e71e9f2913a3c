/*
 * The live sweep that is being received: a SignalProfile that the device fills from its start, of
 * which only the first GetValidPointCount points hold data yet. The controller also locks on it.
 */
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

    /// <summary>The same count as GetValidPointCount, under the name the worker uses.</summary>
    public ushort fgy()
    {
        return GetValidPointCount();
    }

    /// <summary>
    /// A snapshot of the sweep as it stands: its layout, samples, timestamp and valid count, which
    /// later points arriving in this sweep do not change.
    /// </summary>
    public EventLog fhc()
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
