/*
 * The memory pages received from the instrument, in arrival order, numbered from 0. The numbers
 * are ushorts, which bounds how many pages the store holds.
 */
using System.Collections.Generic;

internal sealed class PageStore
{
    private readonly List<AcknowledgeMessage> pages = new List<AcknowledgeMessage>();

    /// <summary>The number the next page gets, which is also how many pages are held.</summary>
    public ushort NextId()
    {
        return (ushort)pages.Count;
    }

    public bool IsFull()
    {
        return pages.Count >= ushort.MaxValue;
    }

    public void Add(AcknowledgeMessage page)
    {
        if (!IsFull())
        {
            pages.Add(page);
        }
    }

    /// <summary>The number of the newest page (65535 when none is held).</summary>
    public ushort GetLastIndex()
    {
        return (ushort)(pages.Count - 1);
    }

    public void Clear()
    {
        pages.Clear();
    }
}
