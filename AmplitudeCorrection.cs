/*
 * The amplitude correction packet the instrument sends ("!QF"/"!OF"): its length and its body
 * are kept as they arrive. The packet's table format is not among the program's sources, so
 * GetLimit passes a level through unchanged.
 */
internal sealed class AmplitudeCorrection
{
    private int lastLength = -1;

    private string packet = string.Empty;

    /// <summary>The length of the packet last applied, or -1 before the first.</summary>
    public int GetLastIndex()
    {
        return lastLength;
    }

    public void ApplyPacket(ushort length, string response, out string configured)
    {
        lastLength = length;
        packet = response;
        configured = length.ToString();
    }

    public double GetLimit(double level, bool extended, byte deviceType)
    {
        return level;
    }
}
