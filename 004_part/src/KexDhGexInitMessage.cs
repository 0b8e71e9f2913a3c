/// <summary>
/// When sent by the client initiating a SSH connection, contains
/// the client's Diffie-Hellman Key Exchange public value.
/// </summary>
[MessageName("SSH_MSG_KEX_DH_GEX_INIT", 32)]
internal sealed class KexDhGexInitMessage : MessageBase, IMessage
{
    private byte[]? publicKey;

    /// <summary>
    /// Create a new SSH_MSG_KEX_DH_GEX_INIT packet from the given
    /// Diffie-Hellman public key.
    /// </summary>
    /// <param name="e">the Diffie-Hellman public key.</param>
    public KexDhGexInitMessage(byte[]? e)
    {
        SetPublicKey(e);
    }

    /// <summary>
    /// Gets the Diffie-Hellman public key used for this key
    /// exchange.
    /// </summary>
    public byte[] iyd()
    {
        return publicKey;
    }

    private void SetPublicKey(byte[]? value)
    {
        publicKey = value;
    }

    /// <summary>
    /// Get the length of this packet's body.
    /// </summary>
    protected override int __na903103cf2a7f24874cbdcdf()
    {
        return base.__na903103cf2a7f24874cbdcdf() + 4 + iyd().Length;
    }

    /// <summary>
    /// Initialize this packet's fields from the packet's
    /// internal buffer.
    /// </summary>
    protected override void __nd520ab220b98e067a3c76422()
    {
        SetPublicKey(ffk());
    }

    /// <summary>
    /// Write this packet's fields.
    /// </summary>
    protected override void __n0721ed37b4b0ccc3d3b46db2()
    {
        ffo(iyd());
    }
}
