/*
 * A managed wrapper for a native drawing context. The constructors either have a buffer or a
 * device create a new native object into this wrapper, or they adopt a handle that already exists.
 * Most public overloads fill in defaults by passing empty nullable values to fuller methods, and
 * the get/set pairs forward property access to native calls. Overloads that take a ChannelBase2
 * create a ComReference from it just for the call.
 */
using System;
using System.Runtime.InteropServices;

[Guid("e8f7fe7a-191c-466d-ad95-975678bda998")]
internal partial class NativeDrawingContext : ContextFactory
{
  /// <summary>
  /// The wrapper starts with a zero handle and is given to CreateDrawingContext as its output. It
  /// is not usable until that call has returned without throwing.
  /// </summary>
  public NativeDrawingContext(NativeMappedBuffer buffer)
    : base(IntPtr.Zero)
  {
    // A null CreationProperties? means that no creation properties are supplied.
    NativeFactoryMethods.CreateDrawingContext(buffer, (CreationProperties?) null, this);
  }

  public NativeDrawingContext(NativeMappedBuffer buffer, CreationProperties properties)
    : base(IntPtr.Zero)
  {
    NativeFactoryMethods.CreateDrawingContext(buffer, new CreationProperties?(properties), this);
  }

  /// <summary>
  /// In this constructor the device, not the factory method, creates the context into this wrapper.
  /// </summary>
  public NativeDrawingContext(NativeItem3 device, ContextHandle4 options)
    : base(IntPtr.Zero)
  {
    device.CreateDrawingContext(options, this);
  }

  public NativeDrawingContext(IntPtr handle)
    : base(handle)
  {
  }

  public void DrawGeometry(ChannelBase2 channel, PackedPoint offset, BrushInfo brush, NativeOutput output)
  {
    // The reference is disposed when the draw call returns or throws, so it lives only as long as
    // that one call.
    using (ComReference reference = channel.CreateReference())
      this.DrawGeometry(reference, new PackedPoint?(offset), new LabelRect?(), brush, output);
  }

  public void DrawGeometry(ChannelBase2 channel, BrushInfo brush, NativeOutput output)
  {
    using (ComReference reference = channel.CreateReference())
      this.DrawGeometry(reference, new PackedPoint?(), new LabelRect?(), brush, output);
  }

  public void DrawGeometry(ComReference reference, PackedPoint offset, BrushInfo brush, NativeOutput output)
  {
    this.DrawGeometry(reference, new PackedPoint?(offset), new LabelRect?(), brush, output);
  }

  /// <summary>
  /// The offset and the rectangle are both omitted here, so the fuller overload receives two empty
  /// nullable values.
  /// </summary>
  public void DrawGeometry(ComReference reference, BrushInfo brush, NativeOutput output) => this.DrawGeometry(reference, new PackedPoint?(), new LabelRect?(), brush, output);

  /// <summary>
  /// All three DrawRectangle overloads pass no first rectangle. They differ only in whether a
  /// source rectangle and a mode are supplied.
  /// </summary>
  public void DrawRectangle(NativeState state, float opacity, BrushInfo brush) => this.DrawRectangle(state, new LabelRect?(), opacity, brush, new LabelRect?(), new RectangleMode?());

  public void DrawRectangle(NativeState state, float opacity, BrushInfo brush, RectangleMode mode)
  {
    this.DrawRectangle(state, new LabelRect?(), opacity, brush, new LabelRect?(), new RectangleMode?(mode));
  }

  public void DrawRectangle(NativeState state, float opacity, BrushInfo brush, LabelRect sourceRect, RectangleMode mode)
  {
    this.DrawRectangle(state, new LabelRect?(), opacity, brush, new LabelRect?(sourceRect), new RectangleMode?(mode));
  }

  /// <summary>
  /// ShapeData arrives by value and is then passed by ref, so anything the native overload writes
  /// lands on this local copy and the caller's value stays the same.
  /// </summary>
  public void FillShape(ShapeData shape, ContextHandle3 handle) => this.FillShape(ref shape, handle);

  public LabelRect[] GetClusterMetrics(ChannelBase2 channel)
  {
    // The cluster count is read first so the array has exactly the right size. With zero clusters
    // the native fill call is skipped and an empty array is returned.
    LabelRect[] metrics = new LabelRect[this.GetClusterCount(channel)];
    if (metrics.Length == 0)
      return metrics;
    this.GetClusterMetrics(channel, metrics, metrics.Length);
    return metrics;
  }

  public LabelRect[] GetGlyphIndices(ChannelBase2 channel, SavedState[] states)
  {
    // There is one result slot for each saved state, and a null states array throws at
    // states.Length.
    LabelRect[] result = new LabelRect[states.Length];
    this.GetGlyphIndices(channel, new LabelRect?(), states, result, states.Length);
    return result;
  }

  public LabelRect[] GetGlyphIndices(ChannelBase2 channel, LabelRect bounds, SavedState[] states)
  {
    LabelRect[] result = new LabelRect[states.Length];
    this.GetGlyphIndices(channel, new LabelRect?(bounds), states, result, states.Length);
    return result;
  }

  public void DrawEllipse(NativeState state, NativeStatus status)
  {
    this.DrawEllipse(state, status, new LabelRect?(), new LabelRect?());
  }

  public static explicit operator NativeDrawingContext(IntPtr handle) => handle == IntPtr.Zero ? (NativeDrawingContext) null : new NativeDrawingContext(handle);

  /// <summary>
  /// The getters below wrap native out-parameter calls so that callers receive the value as a
  /// return value.
  /// </summary>
  public NativeItem3 GetTextLayout()
  {
    NativeItem3 layout;
    this.GetTextLayoutNative(out layout);
    return layout;
  }

  public ComReference GetBrush()
  {
    ComReference brush;
    this.GetBrushNative(out brush);
    return brush;
  }

  public void SetBrush(ComReference brush) => this.SetBrushNative(brush);

  public StrokeStyle GetStrokeStyle()
  {
    StrokeStyle style;
    this.GetStrokeStyleNative(out style);
    return style;
  }

  public void SetStrokeStyle(StrokeStyle style) => this.SetStrokeStyleNative(style);

  public NativeArgument GetTransform() => this.GetTransformNative();

  public void SetTransform(NativeArgument transform) => this.SetTransformNative(transform);

  public NativeDescriptor GetSource() => this.GetSourceNative();

  public void SetSource(NativeDescriptor source) => this.SetSourceNative(source);
}
