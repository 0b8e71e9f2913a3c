/*
 * Managed wrapper for a native shape that a NativeDrawingContext builds from a size with optional
 * pixel memory, from a mapped buffer, or from another handle. The creating constructors begin with
 * a zero pointer and pass this instance to the context call that builds the native object. The
 * pointer constructor and the explicit cast attach to an existing object instead. Accessors read
 * bounds, a native key handle, a presenter and the source buffer back from the native side.
 */
using System;
using System.Runtime.InteropServices;

[Guid("a898a84c-3873-4588-b08b-ebbf978df041")]
internal sealed partial class ShapeHandle : NativeState
{
    /// <summary>
    /// With no options given, a ValuePair of ItemReference.Unknown and a zero DataRecord is the
    /// default; the buffer overload without options uses the same default.
    /// </summary>
    public ShapeHandle(NativeDrawingContext context, IntPair size) : this(context, size, null, 0, new ShapeOptions(new ValuePair(ItemReference.Unknown, (DataRecord)0)))
    {
    }

    public ShapeHandle(NativeDrawingContext context, IntPair size, ShapeOptions options) : this(context, size, null, 0, options)
    {
    }

    public ShapeHandle(NativeDrawingContext context, IntPair size, NativeBuffer buffer, int pitch) : this(context, size, buffer, pitch, new ShapeOptions(new ValuePair(ItemReference.Unknown, (DataRecord)0)))
    {
    }

    public ShapeHandle(NativeDrawingContext context, IntPair size, NativeBuffer buffer, int pitch, ShapeOptions options) : base(IntPtr.Zero)
    {
        // A null buffer is passed as a zero pointer.
        context.CreateShape(size, buffer == null ? IntPtr.Zero : buffer.GetPointer(), pitch, options, this);
    }

    public ShapeHandle(NativeDrawingContext context, NativeMappedBuffer source) : base(IntPtr.Zero)
    {
        context.CreateShapeFromSource(source, null, this);
    }

    public ShapeHandle(NativeDrawingContext context, NativeMappedBuffer source, ShapeOptions options) : base(IntPtr.Zero)
    {
        context.CreateShapeFromSource(source, options, this);
    }

    public ShapeHandle(IntPtr handle) : base(handle)
    {
    }

    public static ShapeHandle Create(NativeDrawingContext context, HandleBase handle)
    {
        ShapeHandle shape;
        context.CreateShapeFromHandle(handle, null, out shape);
        return shape;
    }

    public static ShapeHandle Create(NativeDrawingContext context, HandleBase handle, ShapeOptions options)
    {
        ShapeHandle shape;
        context.CreateShapeFromHandle(handle, options, out shape);
        return shape;
    }

    public HandleInfo GetBounds(BoundsKind kind)
    {
        NativeBounds bounds;
        GetBounds(kind, out bounds);
        // HandleInfo receives the bounds' Second field first and the First field second.
        return new HandleInfo(bounds.Second, bounds.First);
    }

    /// <summary>
    /// A zero pointer yields null; any other pointer gets a new wrapper on every cast.
    /// </summary>
    public static explicit operator ShapeHandle(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new ShapeHandle(handle);
        }
        return null;
    }

    public NativeKeyHandle GetNativeHandle()
    {
        NativeKeyHandle handle;
        GetNativeHandleCore(out handle);
        return handle;
    }

    public ShapePresenter GetPresenter()
    {
        return GetPresenterCore();
    }

    public NativeMappedBuffer GetSource()
    {
        NativeMappedBuffer source;
        GetSourceCore(out source);
        return source;
    }
}
