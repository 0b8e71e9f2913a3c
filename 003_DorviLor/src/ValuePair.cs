/*
 * Pairs an ItemReference with a DataRecord in a sequential layout for native interop.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct ValuePair
{
    public ItemReference First;

    public DataRecord Second;

    public ValuePair(ItemReference first, DataRecord second)
    {
        First = first;
        Second = second;
    }
}
