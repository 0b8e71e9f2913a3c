/*
 * EncodedTextPacket is a channel message carrying text, stored as bytes in the chosen encoding.
 * Its size and payload add those bytes after the base fields. Replies that are EncodedTable
 * objects go to the given handler, and all others go to the base dispatch.
 */
using System;
using System.Diagnostics.Contracts;
using System.Text;

internal sealed class EncodedTextPacket : ChannelMessage
{

	/// <summary>
	/// Only the handler is checked for null. The text is turned into bytes right away, so a null
	/// text or encoding fails here.
	/// </summary>
	public EncodedTextPacket(uint channel, uint request, string text, Encoding encoding, Action<EncodedTable> handler, Action<CompletionArgs> completion) : base(channel, request, completion)
	{
		if (handler == null)
		{
			throw new ArgumentNullException(ObfuscatedStringCache.GetString(667313076));
		}
		// The encoding must be set first, because SetText uses it to produce the bytes.
		this.SetEncoding( encoding );
		this.SetText(text);
		this._handler = handler;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override AttributeKind PathType()
	{
		return AttributeKind.RealPath;
	}

	public string GetText()
	{
		// GetText decodes the stored bytes again, so it returns what the encoding could represent,
		// not always the original string.
		return this.GetEncoding().GetString(this._data, 0, this._data.Length);
	}

	private void SetText(string text)
	{
		this._data = this.GetEncoding().GetBytes(text);
	}

	public Encoding GetEncoding()
	{
		return this._encoding;
	}
	private void SetEncoding(Encoding encoding)
	{
		this._encoding = encoding;
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected override int ComputeSize()
	{
		// Adds 4 bytes plus the encoded byte count: a 5-byte text adds 9 to the base size.
		return base.ComputeSize() + 4 + this._data.Length;
	}

	protected override void WritePayload()
	{
		base.WritePayload();
		this.WriteBlob(this._data);
	}

	public override void Dispatch(ComponentBase2 message)
	{
		EncodedTable table = message as EncodedTable;
		if (table != null)
		{
			this._handler(table);
			return;
		}
		base.Dispatch(message);
	}

	private byte[] _data;

	private readonly Action<EncodedTable> _handler;

	private Encoding _encoding;
}
