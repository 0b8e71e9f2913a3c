/*
 * Mirrors a sequential-layout native record in managed form. Only Name needs conversion, because
 * the layout holds it as a pointer to unmanaged UTF-16 text. WriteTo allocates that text, ReadFrom
 * copies it back and FreeNative releases it, so each WriteTo must be paired with exactly one
 * FreeNative once native code is done with the layout.
 */
using System;
using System.Runtime.InteropServices;

internal struct NativeRecord2
{
    public string Name;
    public int Attributes;
    public long CreationTime;
    public long LastAccess;
    public long LastWrite;
    public long Length;
    public int Kind;
    public int Reserved;
    public Guid Id;
    public int Flags;
    public int Index;

    internal void FreeNative(ref NativeRecordLayout layout)
    {
        // namePointer is left unchanged after freeing, so this must run only once for each
        // WriteTo.
        Marshal.FreeHGlobal(layout.namePointer);
    }

    internal void ReadFrom(ref NativeRecordLayout layout)
    {
        Name = Marshal.PtrToStringUni(layout.namePointer);
        Attributes = layout.Attributes;
        CreationTime = layout.CreationTime;
        LastAccess = layout.LastAccess;
        LastWrite = layout.LastWrite;
        Length = layout.Length;
        Kind = layout.Kind;
        Reserved = layout.Reserved;
        Id = layout.Id;
        Flags = layout.Flags;
        Index = layout.Index;
    }

    internal void WriteTo(ref NativeRecordLayout layout)
    {
        // A null Name is stored as a zero pointer. ReadFrom turns that back into null, and
        // FreeHGlobal ignores it.
        layout.namePointer = Marshal.StringToHGlobalUni(Name);
        layout.Attributes = Attributes;
        layout.CreationTime = CreationTime;
        layout.LastAccess = LastAccess;
        layout.LastWrite = LastWrite;
        layout.Length = Length;
        layout.Kind = Kind;
        layout.Reserved = Reserved;
        layout.Id = Id;
        layout.Flags = Flags;
        layout.Index = Index;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct NativeRecordLayout
    {
        public IntPtr namePointer;
        public int Attributes;
        public long CreationTime;
        public long LastAccess;
        public long LastWrite;
        public long Length;
        public int Kind;
        public int Reserved;
        public Guid Id;
        public int Flags;
        public int Index;
    }
}
