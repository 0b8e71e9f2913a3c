/*
 * Wraps a native handle that carries one Location. The get and set calls map to nml and nmk.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

[Guid("3fe6adea-7643-4f53-bd14-a0ce63f24042")]
internal sealed partial class LocationObject : NativeHandleWrapper
{
    /// <summary>
    /// Starts with a zero handle. resource.acpz is then given this and the location, and it is left
    /// to attach the native object.
    /// </summary>
    public LocationObject(NativeResource resource, Location location) : base(IntPtr.Zero)
    {
        resource.acpz(location, this);
    }
    public LocationObject(nint handle) : base(handle) { }

    /// <summary>
    /// A zero handle yields null.
    /// </summary>
    public static explicit operator LocationObject(nint handle)
        => (handle == (nint)0) ? null : new LocationObject(handle);

    public Location GetLocation()
        => nml();

    public void SetLocation(Location location)
        => nmk(location);
}
