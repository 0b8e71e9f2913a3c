/*
 * Mirrors a native block structure. PackedBlockData has sequential Unicode layout for interop, and
 * SaveTo and RestoreFrom copy handles, sizes and flags between it and this object. The data bytes
 * and entry array stay on the managed side and neither method copies them; Reset leaves the block
 * untouched.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal sealed class PackedBlock
{
    private byte[] data;
    private EntryValue[] entries;
    internal IntPtr DataHandle;
    internal int DataSize;
    internal IntPtr LabelHandle;
    internal int LabelSize;
    public int Flags;

    public PackedBlock()
    {
    }

    /// <summary>
    /// This constructor sets the managed data, the entries and the flags only; the handles and
    /// sizes stay zero until RestoreFrom fills them.
    /// </summary>
    public PackedBlock(byte[] data, EntryValue[] entries, int flags)
    {
        SetData(data);
        SetEntries(entries);
        Flags = flags;
    }

    public byte[] GetData()
    {
        return data;
    }

    public void SetData(byte[] value)
    {
        data = value;
    }

    public EntryValue[] GetEntries()
    {
        return entries;
    }

    public void SetEntries(EntryValue[] value)
    {
        entries = value;
    }

    internal void Reset(ref PackedBlock.PackedBlockData block)
    {
    }

    internal void RestoreFrom(ref PackedBlock.PackedBlockData block)
    {
        // The handles are copied as raw pointers, so this object and the struct share the same
        // native memory.
        DataHandle = block.DataHandle;
        DataSize = block.DataSize;
        LabelHandle = block.LabelHandle;
        LabelSize = block.LabelSize;
        Flags = block.Flags;
    }

    internal void SaveTo(ref PackedBlock.PackedBlockData block)
    {
        block.DataHandle = DataHandle;
        block.DataSize = DataSize;
        block.LabelHandle = LabelHandle;
        block.LabelSize = LabelSize;
        block.Flags = Flags;
    }

    /// <summary>
    /// Field order here sets the native layout and must match the copy order in SaveTo and
    /// RestoreFrom.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct PackedBlockData
    {
        public IntPtr DataHandle;
        public int DataSize;
        public IntPtr LabelHandle;
        public int LabelSize;
        public int Flags;
    }
}
