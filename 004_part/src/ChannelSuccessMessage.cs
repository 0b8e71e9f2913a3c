/// <summary>
/// SSH channel success message, number 99, optionally tied to a channel number; when dispatched, it
/// passes itself to the handler's fbw.
/// </summary>
[MessageName("SSH_MSG_CHANNEL_SUCCESS", 99)]
internal sealed class ChannelSuccessMessage : rp
{
    public ChannelSuccessMessage()
    {
    }

    public ChannelSuccessMessage(uint channelNumber) : base(channelNumber)
    {
    }

    internal override void __na434c82d6f4ddce12b7e3062(ITaskRegistry handler)
    {
        handler.fbw(this);
    }
}
