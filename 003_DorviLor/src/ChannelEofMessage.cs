/// <summary>
/// Signals the end of data on one channel; it carries only the channel number, and Accept routes it
/// to VisitChannelEof.
/// </summary>
[Descriptor("SSH_MSG_CHANNEL_EOF", (byte)96)]
internal sealed class ChannelEofMessage : SshMessageBase
{
    public ChannelEofMessage()
    {
    }

    public ChannelEofMessage(uint channelNumber) : base(channelNumber)
    {
    }

    internal override void Accept(MessageVisitor visitor)
    {
        visitor.VisitChannelEof(this);
    }
}
