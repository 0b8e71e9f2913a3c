/*
 * Serializes a table of named entries whose keys use a chosen text encoding. OnSerialize writes
 * the entry count, then for each entry the key, a zero placeholder when the original index is 3 or
 * below, and the value. OnDeserialize reads the count, allocates the array, and for each entry
 * reads the key, discards an extra string on those legacy layouts, and pairs the key with
 * GetPacketReader().
 */
using System.Collections.Generic;

internal sealed class EncodedTable : ComponentBase2
{
	private uint entryCount;
	private System.Text.Encoding encoding;
	private KeyValuePair<string, LayoutNode>[] entries;
	public EncodedTable (uint puppetCount, System.Text.Encoding encoding) : base(puppetCount)
	{
		// Starting with the shared empty array means Entries is never null before deserialization.
		SetEntries (EmptyArray<KeyValuePair<string, LayoutNode>>.Empty);
		SetEncoding (encoding);
	}
	public override AttributeKind MessageType ()
	{
		return AttributeKind.Name;
	}
	public uint EntryCount ()
	{
		return this.entryCount;
	}
	private void SetEntryCount (uint value)
	{
		entryCount = value;
	}
	public System.Text.Encoding Encoding ()
	{
		return encoding;
	}
	private void SetEncoding (System.Text.Encoding value)
	{
		encoding = value;
	}
	public KeyValuePair<string, LayoutNode>[] Entries ()
	{
		return entries;
	}
	public void SetEntries (KeyValuePair<string, LayoutNode>[] pairs)
	{
		entries = pairs;
	}
	protected override void OnDeserialize ()
	{
		base.OnDeserialize ();
		SetEntryCount (ReadUInt32 ());
		SetEntries (new KeyValuePair<string, LayoutNode>[(int)EntryCount ()]);
		for (int i = 0; i < (long)((ulong)this.EntryCount ()); i++)
		{
			string text = ReadString (Encoding ());
			if (HasLegacyLayout (GetOriginalIndex ()))
			{
				ReadString (Encoding ());
			}
			Entries ()[i] = new KeyValuePair<string, LayoutNode> (text, GetPacketReader ());
		}
	}
	protected override void OnSerialize ()
	{
		base.OnSerialize ();
		Write ((uint)this.Entries ().Length);
		for (int i = 0; i < this.Entries ().Length; i++)
		{
			KeyValuePair<string, LayoutNode> keyValuePair = Entries ()[i];
			Write (keyValuePair.Key, Encoding ());
			if (HasLegacyLayout (GetOriginalIndex ()))
			{
				Write (0u);
			}
			Write (keyValuePair.Value.adsp ());
		}
	}
	private static bool HasLegacyLayout (uint index)
	{
		return index <= 3u;
	}
}
