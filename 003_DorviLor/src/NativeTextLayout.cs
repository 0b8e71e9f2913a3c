/*
 * A managed wrapper for a DirectWrite text layout. The constructors create the native layout
 * through a NativeContext, either plainly or in GDI-compatible form with this wrapper as the
 * target, or they adopt an existing handle. Array queries use two calls: the first, with an empty
 * buffer, learns the count, and the second fills an array allocated to that size. String queries
 * read the length first and then copy into a stack buffer, and the overloads without a range
 * out-parameter discard the range.
 */
using System;
using System.Runtime.InteropServices;

[Guid("53737037-6d14-410b-9bfe-0b182bb70961")]
internal partial class NativeTextLayout : NativeHandle3
{
  public NativeTextLayout(NativeContext context, string text, NativeHandle3 format, float maxWidth, float maxHeight)
    : base(IntPtr.Zero)
  {
    // text.Length counts UTF-16 code units, so a null text throws before the native call.
    context.CreateTextLayout(text, text.Length, format, maxWidth, maxHeight, this);
  }

  public NativeTextLayout(
    NativeContext context,
    string text,
    NativeHandle3 format,
    float maxWidth,
    float maxHeight,
    float pixelsPerDip,
    bool useGdiNatural)
    : this(context, text, format, maxWidth, maxHeight, pixelsPerDip, new MatrixValue?(), useGdiNatural)
  {
  }

  public NativeTextLayout(
    NativeContext context,
    string text,
    NativeHandle3 format,
    float maxWidth,
    float maxHeight,
    float pixelsPerDip,
    MatrixValue? transform,
    bool useGdiNatural)
    : base(IntPtr.Zero)
  {
    context.CreateGdiCompatibleTextLayout(text, text.Length, format, maxWidth, maxHeight, pixelsPerDip, transform, (NativeBool) useGdiNatural, this);
  }

  public NativeTextLayout(IntPtr handle)
    : base(handle)
  {
  }

  public void SetEffect(ITextRendererCallback renderer, float originX, float originY) => this.SetEffect((object) null, renderer, originX, originY);

  public void SetEffect(object drawingContext, ITextRendererCallback renderer, float originX, float originY)
  {
    // The drawing context is pinned in a GCHandle only for this call and freed in finally, so the
    // pointer passed on is invalid once SetEffect returns. A null context is allowed.
    GCHandle gcHandle = GCHandle.Alloc(drawingContext);
    try
    {
      this.SetEffect(GCHandle.ToIntPtr(gcHandle), renderer, originX, originY);
    }
    finally
    {
      if (gcHandle.IsAllocated)
        gcHandle.Free();
    }
  }

  public LineMetrics[] GetLineMetrics()
  {
    // The first call, with capacity zero, only reports the count needed, and if that count is zero
    // the empty array is returned. For example, three lines give a count of 3, an array of three
    // elements, and a second call that fills it.
    LineMetrics[] metrics = new LineMetrics[0];
    int count = 0;
    this.GetLineMetrics(metrics, 0, out count);
    if (count > 0)
    {
      metrics = new LineMetrics[count];
      this.GetLineMetrics(metrics, count, out count);
    }
    return metrics;
  }

  public void SetInlineObject(NativeObjectBase2 inlineObject, GridPosition range)
  {
    // ToComPointer returns a reference that is released once SetInlineObject has taken it. A zero
    // pointer is passed on without a release.
    IntPtr pointer = GuidHelper.ToComPointer(inlineObject);
    this.SetInlineObject(pointer, range);
    if (pointer != IntPtr.Zero)
      Marshal.Release(pointer);
  }

  public NativeObjectBase2 GetInlineObject(int position) => this.GetInlineObject(position, out GridPosition _);

  public NativeObjectBase2 GetInlineObject(int position, out GridPosition range) => (NativeObjectBase2) GuidHelper.FromComPointer((IntPtr) this.GetInlineObjectNative(position, out range));

  public NativeObjectBase4 GetTypography(int position) => this.GetTypography(position, out GridPosition _);

  public string GetFontFamilyName(int position) => this.GetFontFamilyName(position, out GridPosition _);

  public unsafe string GetFontFamilyName(int position, out GridPosition range)
  {
    // The reported length leaves out the terminator, so length + 1 chars are reserved. For a
    // 5-character name, 6 chars go on the stack and the string takes the first 5.
    this.GetFontFamilyNameLength(position, out int length, out range);
    char* chPtr = stackalloc char[length + 1];
    this.GetFontFamilyName(position, new IntPtr((void*) chPtr), length + 1, out range);
    return new string(chPtr, 0, length);
  }

  public float GetFontSize(int position) => this.GetFontSize(position, out GridPosition _);

  public FontWeight GetFontWeight(int position) => this.GetFontWeight(position, out GridPosition _);

  public FontStretch GetFontStretch(int position) => this.GetFontStretch(position, out GridPosition _);

  public FontStyleValue GetFontStyleValue(int position) => this.GetFontStyleValue(position, out GridPosition _);

  public ComSource GetFontFeature(int position) => this.GetFontFeature(position, out GridPosition _);

  public TextRange[] GetTextRanges()
  {
    TextRange[] ranges = new TextRange[0];
    int count = 0;
    // Same two-call sizing as GetLineMetrics: zero ranges give an empty array without a second
    // call.
    this.GetTextRanges(ranges, 0, out count);
    if (count > 0)
    {
      ranges = new TextRange[count];
      this.GetTextRanges(ranges, count, out count);
    }
    return ranges;
  }

  public string GetLocaleName(int position) => this.GetLocaleName(position, out GridPosition _);

  public unsafe string GetLocaleName(int position, out GridPosition range)
  {
    // Same length-then-copy steps as GetFontFamilyName, with one extra char for the terminator.
    this.GetLocaleNameLength(position, out int length, out range);
    char* chPtr = stackalloc char[length + 1];
    this.GetLocaleName(position, new IntPtr((void*) chPtr), length + 1, out range);
    return new string(chPtr, 0, length);
  }

  /// <summary>
  /// The native result is turned into a bool by an explicit cast.
  /// </summary>
  public bool HasUnderline(int position) => (bool) this.HasUnderline(position, out GridPosition _);

  public TextRangeInfo GetTextRange(int position) => this.GetTextRange(position, out GridPosition _);

  public bool HasStrikethrough(int position) => (bool) this.HasStrikethrough(position, out GridPosition _);

  public HitTestMetrics[] GetHitTestMetrics(int textPosition, int textLength, float originX, float originY)
  {
    HitTestMetrics[] metricsArray = new HitTestMetrics[0];
    int count = 0;
    // Same two-call sizing, here for the metrics of the textLength characters that start at
    // textPosition.
    this.GetHitTestMetrics(textPosition, textLength, originX, originY, metricsArray, 0, out count);
    if (count > 0)
    {
      metricsArray = new HitTestMetrics[count];
      this.GetHitTestMetrics(textPosition, textLength, originX, originY, metricsArray, count, out count);
    }
    return metricsArray;
  }

  public static explicit operator NativeTextLayout(IntPtr handle) => handle == IntPtr.Zero ? (NativeTextLayout) null : new NativeTextLayout(handle);

  public float GetMaxWidth() => this.GetMaxWidthNative();

  public void SetMaxWidth(float value) => this.SetMaxWidthNative(value);

  public float GetMaxHeight() => this.GetMaxHeightNative();

  public void SetMaxHeight(float value) => this.SetMaxHeightNative(value);

  public ParagraphFormat GetParagraphFormat()
  {
    ParagraphFormat format;
    this.GetParagraphFormatNative(out format);
    return format;
  }

  public NativeHeader GetLineSpacing()
  {
    NativeHeader spacing;
    this.GetLineSpacingNative(out spacing);
    return spacing;
  }
}
