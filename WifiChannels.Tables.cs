/*
 * The channel tables WifiChannels fills: ChannelTable pairs each channel's centre frequency with its
 * channel number and hands them out by table position as ChannelEntry values (CenterMhz, the centre
 * frequency in MHz, and Channel, the channel number). PeakKind picks how many of the newest
 * recorded levels GetPeakLevel looks at; the colour names are what the chart calls the same widths.
 */
internal static partial class WifiChannels
{
    public enum PeakKind
    {
        Width40,
        Width80,
        Width160,
        PEAK_COL_BLUE = Width40,
        PEAK_COL_CYAN = Width80,
        PEAK_COL_GREEN = Width160
    }
}

internal sealed class ChannelTable
{
    private readonly ChannelEntry[] entries;

    public ChannelTable(double[] frequencies, double[] channels)
    {
        entries = new ChannelEntry[frequencies.Length];
        for (int index = 0; index < entries.Length; index++)
        {
            entries[index] = new ChannelEntry(frequencies[index], channels[index]);
        }
    }

    public int Count
    {
        get { return entries.Length; }
    }

    public ChannelEntry this[int index]
    {
        get { return entries[index]; }
    }
}

internal sealed class ChannelEntry
{
    public readonly double CenterMhz;

    public readonly double Channel;

    public ChannelEntry(double frequency, double channel)
    {
        CenterMhz = frequency;
        Channel = channel;
    }
}
