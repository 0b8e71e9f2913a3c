/// <summary>
/// Carries text as encoded bytes inside a message and adds them to the base size and body. A
/// PayloadReply envelope goes to the reply callback, and any other envelope goes to the base
/// handler. The constructor sets the encoding before the text because SetText encodes with it.
/// </summary>
internal sealed class TextMessage : MessageBase
{
	private byte[] bytes;

	private readonly System.Action<PayloadReply> replyHandler;

	private System.Text.Encoding encoding;

	public TextMessage(System.UInt32 id, System.UInt32 target, string text, System.Text.Encoding textEncoding, System.Action<PayloadReply> onReply, System.Action<RecordContext> onContext)
		: base(id, target, onContext, StringTable.nlv(429662698))
	{
		SetEncoding(textEncoding);
		SetText(text);
		replyHandler = onReply;
	}

	public string GetText()
	{
		// The text is decoded with the current encoding, so changing the encoding after
		// construction changes what this returns.
		return GetEncoding().GetString(bytes, 0, bytes.Length);
	}

	private void SetText(string text)
	{
		bytes = GetEncoding().GetBytes(text);
	}

	public System.Text.Encoding GetEncoding()
	{
		return encoding;
	}

	private void SetEncoding(System.Text.Encoding value)
	{
		encoding = value;
	}

	protected override int ComputeSize()
	{
		// Adds 4 bytes plus the encoded length to the base size; this total has to agree with what
		// kql writes in WriteBody.
		return base.ComputeSize() + 4 + bytes.Length;
	}

	protected override void WriteBody()
	{
		base.WriteBody();
		kql(bytes);
	}

	public override void Handle(Envelope envelope)
	{
		// Only a PayloadReply is passed to replyHandler, which returns without calling the base
		// handler.
		PayloadReply reply = envelope as PayloadReply;
		if (reply != null)
		{
			replyHandler(reply);
			return;
		}
		base.Handle(envelope);
	}
}
