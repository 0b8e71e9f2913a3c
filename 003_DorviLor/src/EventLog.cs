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
}
