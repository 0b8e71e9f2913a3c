/*
 * Carries a name, four unsigned values and an optional key-to-value map. It writes them after the
 * base contents in a fixed order: name, value, flags, count, limit, then the map as one
 * length-prefixed block. The constructor with arguments runs the parameterless one first, so
 * adnp(true) always comes before the setters.
 */
using System.Collections.Generic;

internal sealed class PayloadMessage : IRequest
{
    private string name;
    private uint value;
    private uint flags;
    private uint count;
    private uint limit;
    private IDictionary<FieldKey, uint> entries;

    public PayloadMessage()
    {
        adnp(true);
    }

    public PayloadMessage(string name, uint value, uint flags, uint count, uint limit, IDictionary<FieldKey, uint> entries) : this()
    {
        SetName(name);
        SetValue(value);
        SetFlags(flags);
        SetCount(count);
        SetLimit(limit);
        SetEntries(entries);
    }

    public override string MessageName
    {
        get { return ObfuscatedStringCache.GetString(667331152); }
    }

    public string Name()
    {
        return name;
    }

    public void SetName(string newName)
    {
        name = newName;
    }

    public uint Value()
    {
        return value;
    }

    public void SetValue(uint newValue)
    {
        value = newValue;
    }

    public uint Flags()
    {
        return flags;
    }

    public void SetFlags(uint newFlags)
    {
        flags = newFlags;
    }

    public uint Count()
    {
        return count;
    }

    public void SetCount(uint newCount)
    {
        count = newCount;
    }

    public uint Limit()
    {
        return limit;
    }

    public void SetLimit(uint newLimit)
    {
        limit = newLimit;
    }

    public IDictionary<FieldKey, uint> Entries()
    {
        return entries;
    }

    public void SetEntries(IDictionary<FieldKey, uint> newEntries)
    {
        entries = newEntries;
    }

    protected override int FixedSize
    {
        get { return -1; }
    }

    protected override void WriteContents()
    {
        base.WriteContents();
        vae(Name());
        vae(Value());
        vae(Flags());
        vae(Count());
        vae(Limit());
        // A null or empty map is written as a single zero length. Otherwise the length counts one
        // byte per key, four per value and one for the closing 0, so two entries give 2 * 5 + 1 =
        // 11.
        if (Entries() != null && Entries().Count > 0)
        {
            vae((uint)(Entries().Count * 5 + 1));
            foreach (KeyValuePair<FieldKey, uint> entry in Entries())
            {
                // Each key is cast to one byte, so it must fit in a byte. A key whose byte is 0
                // would read like the terminator written after the loop.
                vae((byte)entry.Key);
                vae(entry.Value);
            }
            vae((byte)0);
            return;
        }
        vae(0u);
    }
}
