/*
 * Thin managed wrappers over native interface pointers. Their property-style methods forward to a
 * matching native call. The explicit IntPtr conversions map a zero pointer to null, so callers
 * never get a wrapper around a null handle. TransformSession fixes the interface id to
 * InterfaceIdRegistry.InterfaceIdFirst in every constructor, and NativeRequest2 starts empty and
 * hands itself to its factory.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

[Guid("f2e9edc1-d307-4525-9886-0fafaa44163c")]
internal partial class ComObject4 : NativeObjectBase2
{
    public ComObject4(IntPtr handle) : base(handle)
    {
    }

    /// <summary>
    /// Zero maps to null and any other value is wrapped; every conversion operator in this file and
    /// in SpatialQuery follows the same pattern.
    /// </summary>
    public static explicit operator ComObject4(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new ComObject4(handle);
        }
        return null;
    }

    public void Dispatch(BoardContext context)
    {
        DispatchNative(context);
    }
}

[Guid("5F174B49-0D8B-4CFB-8BCA-F1CCE9D06C67")]
internal partial class ComSettings : NativeHandle3
{
    public ComSettings(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator ComSettings(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new ComSettings(handle);
        }
        return null;
    }

    public NativeOutValue GetPoint()
    {
        return GetPointNative();
    }

    public void SetPoint(NativeOutValue value)
    {
        SetPointNative(value);
    }

    public NativeBool GetArea()
    {
        return GetAreaNative();
    }

    public void SetArea(NativeBool value)
    {
        SetAreaNative(value);
    }

    public ColorData GetColor2()
    {
        return GetColorNative();
    }

    public void SetColor(ColorData value)
    {
        SetColorNative(value);
    }

    /// <summary>
    /// The native getter returns the handle through an out parameter, which is then passed back as
    /// the result.
    /// </summary>
    public ComHandle GetRange()
    {
        ComHandle range;
        GetRangeNative(out range);
        return range;
    }

    public void SetRange(ComHandle value)
    {
        SetRangeNative(value);
    }
}

internal sealed class TransformSession : ComStreamWrapper
{
    public TransformSession(IntPtr handle) : base(handle)
    {
    }

    /// <summary>
    /// Every constructor passes InterfaceIdFirst. A call with only an owner binds here, because C#
    /// prefers the overload that needs no omitted optional argument. A bare null second argument
    /// fits both the Stream and the DocumentWrapper overloads, so it must be cast.
    /// </summary>
    public TransformSession(ComObjectHandle2 owner) : base(owner, InterfaceIdRegistry.InterfaceIdFirst)
    {
    }

    public TransformSession(ComObjectHandle2 owner, Stream stream = null) : base(owner, InterfaceIdRegistry.InterfaceIdFirst, stream)
    {
    }

    public TransformSession(ComObjectHandle2 owner, Guid format, Stream stream = null) : base(owner, InterfaceIdRegistry.InterfaceIdFirst, format, stream)
    {
    }

    public TransformSession(ComObjectHandle2 owner, DocumentWrapper document = null) : base(owner, InterfaceIdRegistry.InterfaceIdFirst, document)
    {
    }

    public TransformSession(ComObjectHandle2 owner, Guid format, DocumentWrapper document = null) : base(owner, InterfaceIdRegistry.InterfaceIdFirst, format, document)
    {
    }
}

[Guid("53dd9855-a3b0-4d5b-82e1-26e25c5e5797")]
internal sealed class NativeRequest2 : NativeSessionHandle
{
    /// <summary>
    /// Starts with a zero handle and passes itself to factory.CreateRequest, so the factory
    /// receives this wrapper as the destination.
    /// </summary>
    public NativeRequest2(NativeObjectHandle2 factory, HeaderValue header, int[] dimensions, byte[] data, int count, int[] indices) : this(IntPtr.Zero)
    {
        factory.CreateRequest(header, dimensions, data, count, indices, this);
    }

    public NativeRequest2(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator NativeRequest2(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new NativeRequest2(handle);
        }
        return null;
    }
}

internal sealed class ShaderParameters : ChannelBase2
{
    /// <summary>
    /// Values live in numbered slots of the default layout: slot 0 is opacity, 1 the first texture
    /// and 2 the second.
    /// </summary>
    public ShaderParameters(NativeDrawingContext context) : base(context, ChannelBase2.DefaultLayout)
    {
    }

    public float GetOpacity()
    {
        return GetFloat(0);
    }

    public void SetOpacity(float value)
    {
        SetFloat(0, value);
    }

    public void SetFirstTexture(NativeValue texture)
    {
        this.SetValue(1, texture);
    }

    public void SetSecondTexture(NativeValue texture)
    {
        this.SetValue(2, texture);
    }
}

[Guid("86b88e4d-afa4-4d7b-88e4-68a51c4a0aec")]
internal sealed partial class Catalog : NativeSessionHandle
{
    public Catalog(IntPtr handle) : base(handle)
    {
    }

    public ElementHandle OpenEntry(string name)
    {
        ElementHandle entry;
        // ThrowOnFailure turns a failing native result into an exception, so a returned entry
        // always comes from a successful call.
        OpenEntryNative(name, out entry).ThrowOnFailure();
        return entry;
    }

    public static explicit operator Catalog(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new Catalog(handle);
        }
        return null;
    }

    public ContextFlags GetSource()
    {
        return GetSourceNative();
    }

    public void SetSource(ContextFlags value)
    {
        SetSourceNative(value);
    }

    public ElementHandle GetEntry()
    {
        ElementHandle entry;
        GetEntryNative(out entry);
        return entry;
    }

    public void SetEntry(ElementHandle value)
    {
        SetEntryNative(value);
    }
}
