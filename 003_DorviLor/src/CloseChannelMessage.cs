/// <summary>
/// Channel message whose body, after the base channel fields, is one payload blob. The payload is
/// read in OnDeserialize and written in OnSerialize, each after the base part.
/// </summary>
internal sealed class CloseChannelMessage : ChannelMessage
{
	private byte[] payload;

	[System.Runtime.CompilerServices.SpecialName]
	public override AttributeKind MessageType()
	{
		return AttributeKind.Close;
	}

	public byte[] GetPayload()
	{
		return payload;
	}

	private void SetPayload(byte[] value)
	{
		payload = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected override int ComputeSize()
	{
		// Adds 4 framing bytes plus the payload length, so a 10-byte payload adds 14.
		return base.ComputeSize() + 4 + GetPayload().Length;
	}

	protected override void OnDeserialize()
	{
		base.OnDeserialize();
		SetPayload(ReadBlob());
	}

	protected override void OnSerialize()
	{
		base.OnSerialize();
		WriteBlob(GetPayload());
	}

	public CloseChannelMessage(uint clientChannel, uint localChannel, byte[] data, System.Action<CompletionArgs> finishedAction)
		: base(clientChannel, localChannel, finishedAction)
	{
		SetPayload(data);
	}
}
