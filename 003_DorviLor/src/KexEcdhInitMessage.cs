/// <summary>
/// Holds the client's ephemeral public key for the SSH elliptic-curve key exchange init message,
/// number 30. The key is read and written as one length-prefixed string, so the body length is the
/// base length plus four plus the key length.
/// </summary>
[Descriptor("SSH_MSG_KEX_ECDH_INIT", 30)]
internal sealed class KexEcdhInitMessage : MessageBase, IMessageSerializable
{
    private byte[] publicKey;

    public KexEcdhInitMessage(byte[] publicKey)
    {
        SetPublicKey(publicKey);
    }

    public byte[] PublicKey()
    {
        return publicKey;
    }

    private void SetPublicKey(byte[] value)
    {
        publicKey = value;
    }

    protected override int BodyLength
    {
        get { return base.BodyLength + 4 + PublicKey().Length; }
    }

    protected override void ReadBody()
    {
        SetPublicKey(vab());
    }

    protected override void WriteBody()
    {
        vaf(PublicKey());
    }
}
