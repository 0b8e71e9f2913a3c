/*
 * Holds a 64-byte working buffer that is created on first use, and declares BlockBytes, a 64-byte
 * struct laid out one byte per field in order.
 */
using System.Runtime.InteropServices;

internal struct BufferState
{
  internal byte[] buffer;

  /// <summary>
  /// The first call allocates 64 bytes and stores them in this struct. Because BufferState is a
  /// value type, the stored array stays only with the copy the call was made on, and a copy taken
  /// earlier still sees null.
  /// </summary>
  public byte[] GetBuffer() => this.buffer ?? (this.buffer = new byte[64]);

  internal void ProcessBlock(ref BufferState.BlockBytes block)
  {
  }

  /// <summary>
  /// Sequential layout places Byte00 through Byte63 in declaration order, 64 bytes in all, which
  /// matches the size GetBuffer allocates. CharSet has no effect here because there are no string
  /// fields.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  internal struct BlockBytes
  {
    public byte Byte00;
    public byte Byte01;
    public byte Byte02;
    public byte Byte03;
    public byte Byte04;
    public byte Byte05;
    public byte Byte06;
    public byte Byte07;
    public byte Byte08;
    public byte Byte09;
    public byte Byte10;
    public byte Byte11;
    public byte Byte12;
    public byte Byte13;
    public byte Byte14;
    public byte Byte15;
    public byte Byte16;
    public byte Byte17;
    public byte Byte18;
    public byte Byte19;
    public byte Byte20;
    public byte Byte21;
    public byte Byte22;
    public byte Byte23;
    public byte Byte24;
    public byte Byte25;
    public byte Byte26;
    public byte Byte27;
    public byte Byte28;
    public byte Byte29;
    public byte Byte30;
    public byte Byte31;
    public byte Byte32;
    public byte Byte33;
    public byte Byte34;
    public byte Byte35;
    public byte Byte36;
    public byte Byte37;
    public byte Byte38;
    public byte Byte39;
    public byte Byte40;
    public byte Byte41;
    public byte Byte42;
    public byte Byte43;
    public byte Byte44;
    public byte Byte45;
    public byte Byte46;
    public byte Byte47;
    public byte Byte48;
    public byte Byte49;
    public byte Byte50;
    public byte Byte51;
    public byte Byte52;
    public byte Byte53;
    public byte Byte54;
    public byte Byte55;
    public byte Byte56;
    public byte Byte57;
    public byte Byte58;
    public byte Byte59;
    public byte Byte60;
    public byte Byte61;
    public byte Byte62;
    public byte Byte63;
  }
}
