/*
 * ChannelCloseMessage is the SSH channel close message with number 97, built empty or for a
 * channel number, and it routes itself to a visitor through Accept.
 */
using System.Diagnostics.Contracts;

[Descriptor( "SSH_MSG_CHANNEL_CLOSE" , 97 )]
internal sealed class ChannelCloseMessage : SshMessageBase
{
	public ChannelCloseMessage()
	{
	}

	public ChannelCloseMessage(uint channel) : base(channel)
	{
	}

	internal override void Accept( MessageVisitor visitor )
	{
		visitor.Visit( this );
	}
}
