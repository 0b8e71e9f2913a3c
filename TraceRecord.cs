/*
 * One decoded sniffer record ("!OT" reply): the settings it was received with (the detection
 * threshold, the reference level, the sample counter and the floor level), and its payload as a
 * run of bits, eight for each character of the reply after its two-character prefix.
 */
internal sealed class TraceRecord
{
    private readonly double threshold;

    private readonly double referenceLevel;

    private readonly ushort bitCount;

    private readonly uint counter;

    private readonly float floorLevel;

    private bool[] bits;

    public TraceRecord(double threshold, double referenceLevel, ushort bitCount, uint counter, float floorLevel)
    {
        this.threshold = threshold;
        this.referenceLevel = referenceLevel;
        this.bitCount = bitCount;
        this.counter = counter;
        this.floorLevel = floorLevel;
    }

    /// <summary>
    /// Reads the payload characters as bytes, most significant bit first, up to the record's bit
    /// count.
    /// </summary>
    public void LoadFromString(string text)
    {
        bits = new bool[bitCount];
        for (int index = 0; index < bitCount && index / 8 < text.Length; index++)
        {
            bits[index] = ((text[index / 8] >> (7 - index % 8)) & 1) != 0;
        }
    }

    public bool[] GetBits()
    {
        return bits;
    }
}
