/*
 * Message that carries an old name and a new name as byte arrays in the supplied Encoding. The
 * constructor encodes both, and the getters decode them back. ComputeSize, ReadFields and
 * WriteFields all handle the two arrays in the same order, after the base fields.
 */
using System;
using System.Text;

internal sealed class RenameRecord : ChannelMessage
{
  private Byte[] oldName;
  private Byte[] newName;
  private Encoding encoding;

  public RenameRecord(UInt32 receiver, UInt32 parent, String OldName, String NewName, Encoding Encoding, Action<CompletionArgs> behaviors)
    : base(receiver, parent, behaviors)
  {
    // The encoding must be set first because SetName and SetValue use it to encode.
    SetEncoding(Encoding);
    SetName(OldName);
    SetValue(NewName);
  }

  public override AttributeKind GetKind()
  {
    return AttributeKind.Rename;
  }

  public String GetName()
  {
    return GetEncoding().GetString(oldName, 0, oldName.Length);
  }

  private void SetName(String value)
  {
    oldName = GetEncoding().GetBytes(value);
  }

  public String GetValue()
  {
    return GetEncoding().GetString(newName, 0, newName.Length);
  }

  private void SetValue(String value)
  {
    newName = GetEncoding().GetBytes(value);
  }

  public Encoding GetEncoding()
  {
    return encoding;
  }

  private void SetEncoding(Encoding value)
  {
    encoding = value;
  }

  protected override Int32 ComputeSize()
  {
    // Each array adds its length plus 4. For example, names of 3 and 5 bytes add 4+3+4+5 = 16 to
    // the base size.
    return base.ComputeSize() + 4 + oldName.Length + 4 + newName.Length;
  }

  protected override void ReadFields()
  {
    base.ReadFields();

    // Read order mirrors WriteFields: old name, then new name.
    oldName = ReadByteArray();
    newName = ReadByteArray();
  }

  protected override void WriteFields()
  {
    base.WriteFields();

    WriteByteArray(oldName);
    WriteByteArray(newName);
  }
}
