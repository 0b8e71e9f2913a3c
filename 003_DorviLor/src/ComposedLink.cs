/*
 * Wraps a native spatial query that combines an outer query with a matrix; instances are either
 * created through a device or attached to an existing pointer.
 */
using System;
using System.Runtime.InteropServices;

[Guid("2cd906bb-12e2-11dc-9fed-001143a055f9")]
internal sealed partial class ComposedLink : SpatialQuery
{
    /// <summary>
    /// Starts with a zero handle and hands this instance, plus the matrix by reference, to the
    /// device call that builds the native object.
    /// </summary>
    public ComposedLink(DeviceHandle device, SpatialQuery outer, MatrixValue inner) : base(IntPtr.Zero)
    {
        device.CreateComposedLink(outer, ref inner, this);
    }

    public ComposedLink(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator ComposedLink(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new ComposedLink(handle);
        }
        return null;
    }

    public SpatialQuery GetOuter()
    {
        SpatialQuery outer;
        GetOuterCore(out outer);
        return outer;
    }

    public MatrixValue GetInner()
    {
        MatrixValue inner;
        GetInnerCore(out inner);
        return inner;
    }
}
