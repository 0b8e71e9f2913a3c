/// <summary>
/// Pairs a SizedBuffer's length and byte array with a uint tag that is set once at construction and
/// only read afterward.
/// </summary>
internal sealed class TaggedByteBlock : SizedBuffer
{
    private uint tag;

    public TaggedByteBlock(uint length, byte[] data, uint tag) : base(length, data)
    {
        SetTag(tag);
    }

    public uint GetTag()
    {
        return tag;
    }

    private void SetTag(uint value)
    {
        tag = value;
    }
}
