/// <summary>
/// Adds a numeric reason code, a description text and a language tag to the channel-close event
/// arguments. The constructor passes the channel number to the base class and sets the three values
/// once through private setters, so after construction they can only be read, through the public
/// getters.
/// </summary>
internal sealed class NamedPacket : ChannelCloseEventArgs
{
    private uint reasonCode;
    private string? description;
    private string? language;

    public NamedPacket(uint channel, uint code, string text, string languageTag) : base(channel)
    {
        SetReasonCode(code);
        SetDescription(text);
        SetLanguage(languageTag);
    }

    public uint ixf()
    {
        return reasonCode;
    }

    private void SetReasonCode(uint value)
    {
        reasonCode = value;
    }

    public string ixh()
    {
        return description;
    }

    private void SetDescription(string value)
    {
        description = value;
    }

    public string ixj()
    {
        return language;
    }

    private void SetLanguage(string value)
    {
        language = value;
    }
}
