/// <summary>
/// Pairs a name, which goes to the base, with a byte payload that is held by reference and stays
/// null until SetPayload is called.
/// </summary>
internal sealed class NamedPayload : NamedBlobBase
{
    private byte[] payload;

    public NamedPayload(string name) : base(name)
    {
    }

    public byte[] GetPayload()
    {
        return this.payload;
    }

    public void SetPayload(byte[] value)
    {
        this.payload = value;
    }
}
