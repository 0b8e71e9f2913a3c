/// <summary>
/// Holds the three binary fields of the SSH ECDH key-exchange reply, message number 31. The fields
/// are read and written in a fixed order: host key, ephemeral key, then signature.
/// </summary>
[Descriptor("SSH_MSG_KEX_ECDH_REPLY", 31)]
internal sealed class EcdhReplyMessage : MessageBase
{
    private byte[] hostKey;
    private byte[] ephemeralKey;
    private byte[] signature;

    public EcdhReplyMessage()
    {
    }

    public byte[] GetHostKey()
    {
        return hostKey;
    }

    private void SetHostKey(byte[] value)
    {
        hostKey = value;
    }

    public byte[] GetEphemeralKey()
    {
        return ephemeralKey;
    }

    private void SetEphemeralKey(byte[] value)
    {
        ephemeralKey = value;
    }

    public byte[] GetSignature()
    {
        return signature;
    }

    private void SetSignature(byte[] value)
    {
        signature = value;
    }

    /// <summary>
    /// Each field counts as a 4-byte length plus its bytes, so all three arrays must be set before
    /// this runs; a null field throws here.
    /// </summary>
    protected override int ComputeLength()
    {
        return base.ComputeLength() + 4 + GetHostKey().Length + 4 + GetEphemeralKey().Length + 4 + GetSignature().Length;
    }

    /// <summary>
    /// Must keep the same order as WriteFields, or the fields are assigned to the wrong members.
    /// </summary>
    protected override void ReadFields()
    {
        SetHostKey(ReadBinary());
        SetEphemeralKey(ReadBinary());
        SetSignature(ReadBinary());
    }

    protected override void WriteFields()
    {
        WriteBinary(GetHostKey());
        WriteBinary(GetEphemeralKey());
        WriteBinary(GetSignature());
    }

    internal override void Accept(MessageVisitor visitor)
    {
        visitor.Visit(this);
    }
}
