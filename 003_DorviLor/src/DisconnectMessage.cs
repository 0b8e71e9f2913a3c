/// <summary>
/// Disconnect message laid out as a 32-bit reason code followed by a description blob and a
/// language-tag blob. Both strings are stored as UTF-8 bytes, encoded when set and decoded on each
/// get.
/// </summary>
[Descriptor("SSH_MSG_DISCONNECT", 1)]
internal sealed class DisconnectMessage : MessageBase, IMessageSerializable
{
	private byte[] descriptionBytes;

	private byte[] languageBytes;

	private DisconnectReason reason;

	public DisconnectReason GetReason()
	{
		return reason;
	}

	private void SetReason(DisconnectReason value)
	{
		reason = value;
	}

	public string GetDescription()
	{
		return PacketBase.Utf8Encoding.GetString(descriptionBytes, 0, descriptionBytes.Length);
	}

	private void SetDescription(string value)
	{
		descriptionBytes = PacketBase.Utf8Encoding.GetBytes(value);
	}

	public string GetLanguageTag()
	{
		return PacketBase.Utf8Encoding.GetString(languageBytes, 0, languageBytes.Length);
	}

	private void SetLanguageTag(string value)
	{
		languageBytes = PacketBase.Utf8Encoding.GetBytes(value);
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected override int ComputeSize()
	{
		// Beyond the base size, 4 bytes for the reason, then 4 plus the bytes of each blob: a
		// 5-byte description and an empty tag add 17.
		return base.ComputeSize() + 4 + 4 + descriptionBytes.Length + 4 + languageBytes.Length;
	}

	protected override void OnDeserialize()
	{
		SetReason((DisconnectReason)ReadUInt32());
		descriptionBytes = ReadBlob();
		languageBytes = ReadBlob();
	}

	protected override void OnSerialize()
	{
		Write((uint)GetReason());
		WriteBlob(descriptionBytes);
		WriteBlob(languageBytes);
	}

	internal override void Accept(MessageVisitor message)
	{
		message.Visit(this);
	}

	/// <summary>
	/// Used before deserializing; until OnDeserialize runs, both byte arrays are null, and the
	/// string getters and ComputeSize would throw.
	/// </summary>
	public DisconnectMessage()
	{
	}

	public DisconnectMessage(DisconnectReason reasonCode, string description)
	{
		SetReason(reasonCode);
		SetDescription(description);
		SetLanguageTag(ObfuscatedStringCache.GetString(667355512));
	}
}
