/*
 * Wrapper for a native source object. It is created from a context by name and optional size, or
 * from a data pointer, length and item. It exposes the item and the raw data pointer with its
 * size.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

[Guid("739d886a-cef5-47dc-8769-1a8b41bebbb0")]
internal sealed partial class NativeSourceObject : NativeObjectBase2
{
    private all source;

    public NativeSourceObject(NativeContext context, string name) : this(context, name, default(long?)) { }
    /// <summary>
    /// context.abtu is passed name, size (which may be null) and this, and it is left to bind the
    /// native object.
    /// </summary>
    public NativeSourceObject(NativeContext context, string name, long? size)
    {
        context.abtu(name, size, this);
    }
    public NativeSourceObject(NativeContext context, nint data, int length, bhb item)
    {
        context.abtv(data, length, item, this);
    }

    public NativeSourceObject(nint handle) : base(handle) { }

    /// <summary>
    /// Prefers the managed source when one is set, converting through object to bhb. Otherwise it
    /// asks the native side through npq.
    /// </summary>
    public bhb GetItem()
    {
        if (source != null)
            return (bhb)(object)source.qzx();

        npq(out bhb item);
        return item;
    }
    /// <summary>
    /// The address of the local data is passed so the native call can write a pointer into it. The
    /// size comes back as an out value, and both go into SourceInfo.
    /// </summary>
    public unsafe SourceInfo GetSourceInfo()
    {
        nint data;
        int size;
        npp(new IntPtr(&data), out size);
        return new SourceInfo(data, size);
    }

    public static explicit operator NativeSourceObject(nint handle)
        => (handle == (nint)0) ? null : new NativeSourceObject(handle);
}
