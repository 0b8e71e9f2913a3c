/*
 * A channel data message whose payload is a window (data, offset, count) into a byte array that is
 * held by reference, not copied. Writing emits only that window, as one length-prefixed binary
 * field after the base fields. Reading replaces the window with the whole freshly read array,
 * starting at offset 0.
 */
using System;

[Descriptor("SSH_MSG_CHANNEL_DATA", (byte)94)]
internal sealed class ChannelDataMessage : SshMessageBase
{
    private byte[] data;

    private int offset;

    private int count;

    public ChannelDataMessage()
    {
    }

    public ChannelDataMessage(uint channelNumber, byte[] data) : base(channelNumber)
    {
        if (data == null)
        {
            throw new ArgumentNullException(ObfuscatedStringCache.GetString(667332122));
        }
        this.SetData(data);
        this.SetOffset(0);
        this.SetCount(data.Length);
    }

    /// <summary>
    /// Offset and count are stored as given, with no check against the length of data.
    /// </summary>
    public ChannelDataMessage(uint channelNumber, byte[] data, int offset, int count) : base(channelNumber)
    {
        if (data == null)
        {
            throw new ArgumentNullException(ObfuscatedStringCache.GetString(667332141));
        }
        this.SetData(data);
        this.SetOffset(offset);
        this.SetCount(count);
    }

    public byte[] GetData()
    {
        return this.data;
    }

    private void SetData(byte[] value)
    {
        this.data = value;
    }

    public int GetOffset()
    {
        return this.offset;
    }

    public void SetOffset(int value)
    {
        this.offset = value;
    }

    public int GetCount()
    {
        return this.count;
    }

    public void SetCount(int value)
    {
        this.count = value;
    }

    protected override int ComputeLength()
    {
        // Adds four bytes for the length prefix plus the payload, so a count of 100 adds 104 to
        // the base length.
        return base.ComputeLength() + 4 + this.GetCount();
    }

    internal override void Accept(MessageVisitor visitor)
    {
        visitor.VisitChannelData(this);
    }

    protected override void ReadFields()
    {
        base.ReadFields();
        this.SetData(this.ReadBinary());
        this.SetOffset(0);
        this.SetCount(this.GetData().Length);
    }

    protected override void WriteFields()
    {
        base.WriteFields();
        // Offset and count must describe a range inside data, since only that slice is written.
        this.WriteBinary(this.GetData(), this.GetOffset(), this.GetCount());
    }
}
