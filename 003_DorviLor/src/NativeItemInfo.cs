/*
 * Converts an item record between a managed form and a sequential raw struct for native calls. In
 * the raw form the name is a pointer to an ANSI string and the owner is a pointer-sized value.
 */
using System.Runtime.InteropServices;

internal struct NativeItemInfo
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct NativeItemInfoRaw
    {
        public System.Guid Id;

        public CategoryKind Category;

        public NativeFlags Flags;

        public int Order;

        public nint NamePointer;

        public nint OwnerPointer;
    }

    public System.Guid Id;

    public CategoryKind Category;

    public NativeFlags Flags;

    public int Order;

    public string Name;

    public Anchor Owner;

    internal void FreeNative(ref NativeItemInfoRaw raw)
    {
        // Releases the name buffer that WriteToNative allocated. Call it once per write, after the
        // native side is done with the raw struct.
        Marshal.FreeHGlobal(raw.NamePointer);
    }

    internal void ReadFromNative(ref NativeItemInfoRaw raw)
    {
        Id = raw.Id;
        Category = raw.Category;
        Flags = raw.Flags;
        Order = raw.Order;
        Name = Marshal.PtrToStringAnsi(raw.NamePointer);
        Owner = (Anchor)raw.OwnerPointer;
    }

    internal void WriteToNative(ref NativeItemInfoRaw raw)
    {
        raw.Id = Id;
        raw.Category = Category;
        raw.Flags = Flags;
        raw.Order = Order;
        raw.NamePointer = Marshal.StringToHGlobalAnsi(Name);
        raw.OwnerPointer = (nint)Owner;
    }
}
