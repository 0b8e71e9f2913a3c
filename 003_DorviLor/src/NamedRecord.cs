/*
 * Adds a name to a channel message. The name is encoded once as UTF-8 and written as a blob after
 * the base payload.
 */
using System;

#nullable disable
internal abstract class NamedRecord : ChannelMessage
{
  private byte[] nameBytes;
  private string name;

  protected NamedRecord(uint type, uint id, Action<CompletionArgs> callback, string name)
    : base(type, id, callback)
  {
    this.SetName(name);
  }

  public override AttributeKind GetAttributes() => AttributeKind.Extended;

  public string GetName() => this.name;

  private void SetName(string value)
  {
    this.name = value;
    this.nameBytes = PacketBase.Utf8Encoding.GetBytes(value);
  }

  /// <summary>
  /// Reserves four bytes on top of the encoded name, so a 5-byte name adds 9.
  /// </summary>
  protected override int GetPayloadSize() => base.GetPayloadSize() + 4 + this.nameBytes.Length;

  protected override void WritePayload()
  {
    base.WritePayload();
    this.WriteBlob(this.nameBytes);
  }
}
