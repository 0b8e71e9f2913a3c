/*
 * Bare handle wrapper with no members of its own beyond construction and conversion.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

[Guid("68648C83-6EDE-46C0-AB46-20083A887FDE")]
internal sealed class NativeComInstance : NativeComObject
{
    public NativeComInstance(nint handle) : base(handle) { }

    /// <summary>
    /// A zero handle converts to null, not to an empty wrapper.
    /// </summary>
    public static explicit operator NativeComInstance(nint handle)
        => (handle == (nint)0) ? null : new NativeComInstance(handle);
}
