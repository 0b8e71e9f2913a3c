/*
 * Message type with no payload of its own. The channel number goes to the base, and visiting
 * dispatches to visitor.sux.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

// Summary:
//     Represents SSH_MSG_CHANNEL_FAILURE message.
[Descriptor("SSH_MSG_CHANNEL_FAILURE", 100)]
internal sealed class ChannelFailureMessage : SshMessageBase
{
    public ChannelFailureMessage() { }

    public ChannelFailureMessage(uint channelNumber) : base(channelNumber) { }

    /// <summary>
    /// Double dispatch, so the visitor handles the message as this exact type.
    /// </summary>
    internal override void __nb9e5d05881e9ed83467d38a8(MessageVisitor visitor)
        => visitor.sux(this);
}
