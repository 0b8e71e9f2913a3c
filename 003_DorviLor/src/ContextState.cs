/*
 * Mirrors a native state structure. Snapshot is laid out sequentially with Unicode strings for
 * interop, and SaveTo and RestoreFrom copy the six scalar fields between it and this object. The
 * index and entry arrays exist only on the managed side and neither method copies them.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal sealed class ContextState
{
    private int[] indices;
    private EntryItem[] entries;
    internal IntPtr DataHandle;
    public int Count;
    public HeaderValue Header;
    public InfoValue Info;
    public OptionsValue Options;
    internal IntPtr StateHandle;

    public ContextState()
    {
    }

    public int[] GetIndices()
    {
        return indices;
    }

    public void SetIndices(int[] value)
    {
        indices = value;
    }

    public EntryItem[] GetEntries()
    {
        return entries;
    }

    public void SetEntries(EntryItem[] value)
    {
        entries = value;
    }

    /// <summary>
    /// Reset leaves the snapshot untouched.
    /// </summary>
    internal void Reset(ref ContextState.Snapshot snapshot)
    {
    }

    internal void RestoreFrom(ref ContextState.Snapshot snapshot)
    {
        // Both handles are copied as raw pointers, so this object and the snapshot refer to the
        // same native memory afterwards.
        DataHandle = snapshot.DataHandle;
        Count = snapshot.Count;
        Header = snapshot.Header;
        Info = snapshot.Info;
        Options = snapshot.Options;
        StateHandle = snapshot.StateHandle;
    }

    internal void SaveTo(ref ContextState.Snapshot snapshot)
    {
        snapshot.DataHandle = DataHandle;
        snapshot.Count = Count;
        snapshot.Header = Header;
        snapshot.Info = Info;
        snapshot.Options = Options;
        snapshot.StateHandle = StateHandle;
    }

    /// <summary>
    /// Field order and types decide the native layout, so they must stay matched with the native
    /// side and with the copy order in SaveTo and RestoreFrom.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct Snapshot
    {
        public IntPtr DataHandle;
        public int Count;
        public HeaderValue Header;
        public InfoValue Info;
        public OptionsValue Options;
        public IntPtr StateHandle;
    }
}
