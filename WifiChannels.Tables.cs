/*
 * The channel tables WifiChannels fills: azq pairs each channel's centre frequency with its
 * channel number and hands them out by table position as yq entries (upw = centre frequency in
 * MHz, upx = channel number). PeakKind picks how many of the newest recorded levels GetPeakLevel
 * looks at; the colour names are what the chart calls the same widths.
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

internal sealed class azq
{
    private readonly yq[] entries;

    public azq(double[] frequencies, double[] channels)
    {
        entries = new yq[frequencies.Length];
        for (int index = 0; index < entries.Length; index++)
        {
            entries[index] = new yq(frequencies[index], channels[index]);
        }
    }

    public int Count
    {
        get { return entries.Length; }
    }

    public yq this[int index]
    {
        get { return entries[index]; }
    }
}

internal sealed class yq
{
    public readonly double upw;

    public readonly double upx;

    public yq(double frequency, double channel)
    {
        upw = frequency;
        upx = channel;
    }
}
