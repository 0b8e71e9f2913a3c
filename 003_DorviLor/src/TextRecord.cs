/*
 * Carries a text payload in a channel message. The text is encoded to bytes at construction,
 * written as a blob after the base fields, and decoded with the same encoding on read. A response
 * from a LayoutHost goes to the response callback; any other response goes to the base handling.
 */
using System;
using System.Text;

internal sealed class TextRecord : ChannelMessage
{
	private byte[] data;

	private readonly Action<LayoutHost> responseHandler;

	private Encoding encoding;

	public TextRecord(uint a, uint id, string text, Encoding textEncoding, Action<LayoutHost> onResponse, Action<CompletionArgs> onCompleted)
		: base(a, id, onCompleted)
	{
		// The encoding must be set before SetText, because SetText encodes with it.
		SetEncoding(textEncoding);
		SetText(text);
		responseHandler = onResponse;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override AttributeKind GetKind()
	{
		return AttributeKind.LStat;
	}

	public string GetText()
	{
		return GetEncoding().GetString(data, 0, data.Length);
	}

	private void SetText(string a)
	{
		data = GetEncoding().GetBytes(a);
	}

	public Encoding GetEncoding()
	{
		return encoding;
	}

	private void SetEncoding(Encoding a)
	{
		encoding = a;
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected override int GetSize()
	{
		// Four bytes are counted in addition to the text bytes. For example, a 10-byte text adds
		// 14 to the base size.
		return base.GetSize() + 4 + data.Length;
	}

	protected override void ReadData()
	{
		base.ReadData();
		// Only the bytes are replaced. The encoding stays the one given at construction, and
		// GetText decodes with it.
		data = ReadBlob();
	}

	protected override void WriteData()
	{
		base.WriteData();
		WriteBlob(data);
	}

	public override void HandleResponse(ComponentBase2 a)
	{
		if (a is LayoutHost obj)
		{
			responseHandler(obj);
		}
		else
		{
			base.HandleResponse(a);
		}
	}
}
