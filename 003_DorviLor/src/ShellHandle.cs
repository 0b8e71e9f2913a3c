[System.Runtime.InteropServices.Guid("ae02eedb-c735-4690-8d52-5a8dc20213aa")]
internal partial class ShellHandle : ComObjectWrapper2 {
    public ShellHandle(nint handle) : base(handle) {
    }
    /// <summary>
    /// The entry is handed over by ref and source goes last, and the call's out value becomes
    /// result.
    /// </summary>
    public void ForwardLookup(NativeObjectBase2 source, ProcessingEntry entry, out ProcessingEntry result) {
        leh(ref entry, out result, source);
    }
    /// <summary>
    /// Calls lea twice. The first call passes a null array only to learn the count, and the second
    /// fills an array of exactly that size. A count of zero skips the second call and returns an
    /// empty array rather than null.
    /// </summary>
    public ProcessingEntry[] GetEntries(ItemReference reference, kg kind) {
        int count = 0;
        lea(reference, (int)kind, ref count, (ProcessingEntry[])null);
        ProcessingEntry[] entries = new ProcessingEntry[count];
        if (count > 0) {
            lea(reference, (int)kind, ref count, entries);
        }
        return entries;
    }
    /// <summary>
    /// Like the NativeHandle cast, a zero handle yields null.
    /// </summary>
    public static explicit operator ShellHandle(nint handle) {
        if (handle != System.IntPtr.Zero) {
            return new ShellHandle(handle);
        }
        return null;
    }
    public RecordHeader GetPrimary() {
        RecordHeader header;
        leg(out header);
        return header;
    }
    public bax GetSecondary() {
        bax value;
        lel(out value);
        return value;
    }
    public SlotBuffer GetState() {
        SlotBuffer state;
        len(out state);
        return state;
    }
    /// <summary>
    /// State goes in by ref, matching the by-ref signature of lem.
    /// </summary>
    public void SetState(SlotBuffer state) {
        lem(ref state);
    }
    public ArcHandle GetDescriptor() {
        ArcHandle descriptor;
        leq(out descriptor);
        return descriptor;
    }
}
