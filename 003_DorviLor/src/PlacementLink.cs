/*
 * Wraps a native spatial query built by a device from one Placement, or attached to an existing
 * pointer; GetPlacement returns the placement through an out struct.
 */
using System;
using System.Runtime.InteropServices;

[Guid("2cd906a4-12e2-11dc-9fed-001143a055f9")]
internal sealed partial class PlacementLink : SpatialQuery
{
    public PlacementLink(DeviceHandle device, Placement placement) : base(IntPtr.Zero)
    {
        device.CreatePlacementLink(placement, this);
    }

    public PlacementLink(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator PlacementLink(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new PlacementLink(handle);
        }
        return null;
    }

    public Placement GetPlacement()
    {
        Placement placement;
        GetPlacementCore(out placement);
        return placement;
    }
}
