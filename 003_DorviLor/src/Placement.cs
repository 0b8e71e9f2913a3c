/*
 * Sequential-layout value handed to native code: an anchor point followed by two float offsets, in
 * that field order.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct Placement
{
    public PackedPoint Anchor;
    public float OffsetX;
    public float OffsetY;

    public Placement(PackedPoint anchor, float offsetX, float offsetY)
    {
        Anchor = anchor;
        OffsetX = offsetX;
        OffsetY = offsetY;
    }
}
