/// <summary>
/// Channel message that carries one name as a blob of bytes. The name is encoded with the chosen
/// encoding when set and decoded with that encoding when read. The blob is written after the base
/// channel fields.
/// </summary>
internal sealed class RemoveRequestMessage : ChannelMessage
{
	private byte[] nameBytes;

	private System.Text.Encoding encoding;

	[System.Runtime.CompilerServices.SpecialName]
	public override AttributeKind MessageType()
	{
		return AttributeKind.Remove;
	}

	public string GetName()
	{
		return GetEncoding().GetString(nameBytes, 0, nameBytes.Length);
	}

	private void SetName(string value)
	{
		nameBytes = GetEncoding().GetBytes(value);
	}

	public System.Text.Encoding GetEncoding()
	{
		return encoding;
	}

	private void SetEncoding(System.Text.Encoding value)
	{
		encoding = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected override int ComputeSize()
	{
		// Four framing bytes are counted beside the encoded name bytes.
		return base.ComputeSize() + 4 + nameBytes.Length;
	}

	protected override void OnDeserialize()
	{
		base.OnDeserialize();
		nameBytes = ReadBlob();
	}

	protected override void OnSerialize()
	{
		base.OnSerialize();
		WriteBlob(nameBytes);
	}

	public RemoveRequestMessage(uint clientChannelNumber, uint windowSize, string remoteChannel, System.Text.Encoding encoding, System.Action<CompletionArgs> finishedAction)
		: base(clientChannelNumber, windowSize, finishedAction)
	{
		// The encoding must be set first because SetName encodes through GetEncoding.
		SetEncoding(encoding);
		SetName(remoteChannel);
	}
}
