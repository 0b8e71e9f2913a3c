/*
 * The sniffer records collected from "!OT" replies, in arrival order, until the store is complete;
 * it is complete once it holds as many records as a ushort can count.
 */
using System.Collections.Generic;

internal sealed class CalibrationStore
{
    private readonly List<TraceRecord> records = new List<TraceRecord>();

    public bool IsComplete()
    {
        return records.Count >= ushort.MaxValue;
    }

    public void AddRecord(TraceRecord record)
    {
        if (!IsComplete())
        {
            records.Add(record);
        }
    }
}
