/// <summary>
/// Receive-only message. Deserializing reads one blob and converts it into the service value, while
/// serializing always throws NotSupportedException.
/// </summary>
[Descriptor("SSH_MSG_SERVICE_ACCEPT", 6)]
internal sealed class ServiceAcceptMessage : MessageBase
{
	private ByteBuffer service;

	public ByteBuffer GetService()
	{
		return service;
	}

	private void SetService(ByteBuffer value)
	{
		service = value;
	}

	protected override void OnDeserialize()
	{
		SetService(BlobConverter.FromBytes(ReadBlob()));
	}

	protected override void OnSerialize()
	{
		throw new System.NotSupportedException();
	}

	internal override void Accept(MessageVisitor message)
	{
		message.Visit(this);
	}
}
