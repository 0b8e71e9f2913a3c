/// <summary>
/// Holds an SSH disconnect message: a reason code, a text message and a language tag. Both strings
/// are stored as bytes encoded with Encodings.kde, so sizes use byte lengths. ReadFields fills the
/// fields in wire order (reason, message, language), the write override emits them in that same
/// order, and Accept dispatches to the visitor's oyw.
/// </summary>
[Metadata("SSH_MSG_DISCONNECT", 1)]
internal sealed class DisconnectMessage : SshMessage, IMessage
{
    private byte[] messageBytes;
    private byte[] languageBytes;
    private ErrorCode reasonCode;

    public DisconnectMessage()
    {
    }

    public DisconnectMessage(ErrorCode reasonCode, string message)
    {
        SetReasonCode(reasonCode);
        SetMessage(message);
        // The language tag comes from a resource string, not from a caller argument.
        SetLanguage(ResourceStrings.Resolve(211489346));
    }

    /// <summary>
    /// Returns the reason code, despite its name.
    /// </summary>
    public ErrorCode GetSession()
    {
        return reasonCode;
    }

    private void SetReasonCode(ErrorCode value)
    {
        reasonCode = value;
    }

    public string GetMessage()
    {
        return Encodings.kde.GetString(messageBytes, 0, messageBytes.Length);
    }

    private void SetMessage(string value)
    {
        messageBytes = Encodings.kde.GetBytes(value);
    }

    public string GetLanguage()
    {
        return Encodings.kde.GetString(languageBytes, 0, languageBytes.Length);
    }

    private void SetLanguage(string value)
    {
        languageBytes = Encodings.kde.GetBytes(value);
    }

    protected override int ComputeSize()
    {
        // Adds the uint reason code plus a 4-byte length before each string. For example, a
        // 10-byte message and an empty language add 4+4+10+4+0=22.
        return base.ComputeSize() + 4 + 4 + messageBytes.Length + 4 + languageBytes.Length;
    }

    protected override void ReadFields()
    {
        SetReasonCode((ErrorCode)kdp());
        messageBytes = kds();
        languageBytes = kds();
    }

    protected override void __ndef79c56bea7024aca57373e()
    {
        kdv((uint)GetSession());
        kdw(messageBytes);
        kdw(languageBytes);
    }

    internal override void Accept(IMessageVisitor visitor)
    {
        visitor.oyw(this);
    }
}
