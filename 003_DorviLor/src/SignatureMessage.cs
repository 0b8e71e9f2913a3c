/// <summary>
/// Serializes a named request with a required payload and an optional extension. WriteBody writes a
/// presence flag, then the payload, then the extension when present. ByteLength counts one byte for
/// the flag plus a four-byte length prefix and the content for each array, so both must change
/// together. For example, a 64-byte payload with no extension adds 1 + 4 + 64 = 69 bytes to the
/// base length.
/// </summary>
internal sealed class SignatureMessage : SourceLink
{
    private byte[] payload;
    private byte[] extension;

    public SignatureMessage(ByteBuffer buffer, string name, byte[] payload)
        : base(buffer, name, ObfuscatedStringCache.GetString(667332060))
    {
        SetPayload(payload);
    }

    public SignatureMessage(ByteBuffer buffer, string name, byte[] payload, byte[] extension)
        : this(buffer, name, payload)
    {
        SetExtension(extension);
    }

    public byte[] Payload()
    {
        return payload;
    }

    private void SetPayload(byte[] value)
    {
        payload = value;
    }

    public byte[] Extension()
    {
        return extension;
    }

    private void SetExtension(byte[] value)
    {
        extension = value;
    }

    protected override int ByteLength
    {
        get
        {
            int length = base.ByteLength;
            length++;
            length += 4;
            length += Payload().Length;
            if (Extension() != null)
            {
                length += 4;
                length += Extension().Length;
            }
            return length;
        }
    }

    protected override void WriteBody()
    {
        base.WriteBody();
        vae(Extension() != null);
        vaf(Payload());
        if (Extension() != null)
        {
            vaf(Extension());
        }
    }
}
