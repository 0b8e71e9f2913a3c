/*
 * Draws one piece of chart text, either horizontally or turned a quarter turn for vertical labels.
 * UpdateFormat rebuilds the native text format from boldness and font size, then measures the text
 * to size the element. UpdatePosition then places the bounds from an anchor point and the two
 * alignments. Drawing always ends in Draw, called unclipped by the base override or clipped
 * through Render. The text format is owned here and released on every rebuild and on dispose.
 */
using System;
using System.Drawing;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using SharpDX.Mathematics.Interop;
using static StartupMarker;

#nullable disable
internal sealed class TextLabel : PointerTargetBase
{
  private RawColor4 color;
  private TextFormat textFormat;
  private bool vertical;
  private bool bold;
  private float anchorX;
  private float anchorY;
  private HorizontalAlign horizontalAlign = HorizontalAlign.Center;
  private VerticalAlign verticalAlign = VerticalAlign.Top;
  private int fontSize = 12;
  private string text = string.Empty;
  private float padding;
  private WordWrapping wrapping;

  public TextLabel(LayoutElement.ElementContext context, string text, float x, float y, RawColor4 color, bool bold, bool enabled, int order, HorizontalAlign horizontalAlign = HorizontalAlign.Center, VerticalAlign verticalAlign = VerticalAlign.Top, bool vertical = false, float padding = 20f, WordWrapping style = WordWrapping.Wrap)
    : base(context, enabled, order)
  {
    this.text = text;
    this.vertical = vertical;
    this.bold = bold;
    this.horizontalAlign = horizontalAlign;
    this.verticalAlign = verticalAlign;
    this.anchorX = x;
    this.anchorY = y;
    this.color = color;
    // Format must come first, because UpdatePosition reads the width and height that UpdateFormat
    // measures.
    this.UpdateFormat(padding, style);
    this.UpdatePosition(x, y);
  }

  public TextLabel(LayoutElement.ElementContext context, string text, RawColor4 color, bool bold, bool enabled, int order, HorizontalAlign horizontalAlign = HorizontalAlign.Center, VerticalAlign verticalAlign = VerticalAlign.Top, bool vertical = false)
    : base(context, enabled, order)
  {
    this.text = text;
    this.vertical = vertical;
    this.bold = bold;
    this.horizontalAlign = horizontalAlign;
    this.verticalAlign = verticalAlign;
    this.color = color;
    // No position is set here, so the anchor stays at zero until SetOrigin is called.
    this.UpdateFormat(20f, WordWrapping.Wrap);
  }

  public void SetEntrySource(RawColor4 source) => this.color = source;

  public string GetText() => this.text;

  public void SetText(string value)
  {
    // Unchanged text returns early. Otherwise the new text is measured with the last padding and
    // wrapping, and alignment is reapplied from the anchor.
    if (!(this.text != value))
      return;
    this.text = value;
    this.UpdateFormat(this.padding, this.wrapping);
    this.UpdatePosition(this.anchorX, this.anchorY);
  }

  public void SetOrigin(PointF origin) => this.UpdatePosition(origin.X, origin.Y);

  internal void SetFontSize(int size, float padding)
  {
    // Zero or negative sizes are ignored. A change also resets the line style to Solid.
    if (size <= 0)
      return;
    this.fontSize = size;
    this.UpdateFormat(padding, WordWrapping.Wrap);
    this.UpdatePosition(this.anchorX, this.anchorY);
  }

  private void UpdateFormat(float padding, WordWrapping style)
  {
    FontWeight weight = this.bold ? FontWeight.Bold : FontWeight.Normal;
    this.padding = padding;
    this.wrapping = style;
    // The previous format is disposed before a new one is created, so repeated rebuilds release
    // each native format.
    this.textFormat?.Dispose();
    this.textFormat = (TextFormat) null;
    this.textFormat = new TextFormat(this.Context.GetRenderer(), ObfuscatedStringCache.GetString(667386044), weight, SharpDX.DirectWrite.FontStyle.Normal, (float) this.fontSize);
    this.textFormat.WordWrapping = style;
    this.textFormat.TextAlignment = TextAlignment.Leading;
    // Measuring uses a 500 by 500 layout box, which is released in finally even if reading its
    // metrics throws.
    TextLayout layout = new TextLayout(this.Context.GetRenderer(), this.text, this.textFormat, 500f, 500f);
    try
    {
      int width = (int) Math.Ceiling((double) layout.Metrics.Width);
      int height = (int) Math.Ceiling((double) layout.Metrics.Height);
      // Sizes are rounded up and padding always goes on the width. A vertical label swaps the
      // measured sizes, so text measuring 60 by 16 gives width 16 plus padding and height 60.
      this.SetWidth((this.vertical ? height : width) + padding);
      this.SetHeight(this.vertical ? width : height);
    }
    finally
    {
      layout.Dispose();
    }
  }

  private void UpdatePosition(float x, float y)
  {
    this.anchorX = x;
    this.anchorY = y;
    switch (this.horizontalAlign)
    {
      case HorizontalAlign.Left:
        this.SetLeft(x);
        break;
      case HorizontalAlign.Right:
        this.SetLeft(x - this.GetWidth());
        break;
      case HorizontalAlign.Center:
      default:
        // Centre alignment subtracts half the width, or a quarter for vertical labels. For
        // example, width 80 at x 100 gives left 60, or 80 when vertical.
        this.SetLeft(x - this.GetWidth() / (this.vertical ? 4f : 2f));
        break;
    }
    switch (this.verticalAlign)
    {
      case VerticalAlign.Bottom:
        this.SetTop(y - this.GetHeight());
        break;
      case VerticalAlign.Top:
        // Top alignment puts the top at the anchor, moved down by 2 for vertical labels.
        this.SetTop(y + (this.vertical ? 2f : 0.0f));
        break;
      case VerticalAlign.Center:
      default:
        this.SetTop(y - this.GetHeight() / 2f);
        break;
    }
  }

  /// <summary>
  /// Draws with no clip and zero offsets.
  /// </summary>
  public override void DrawContent() => this.Draw(new RawRectangleF?(), 0.0f, 0.0f);

  public void Render(RawRectangleF clip, float offsetY, float offsetX)
  {
    // The canvas call here is paired with the one in finally, so it is undone even if drawing
    // throws.
    this.Context.GetCanvas().PushAxisAlignedClip(clip, AntialiasMode.PerPrimitive);
    try
    {
      this.Draw(new RawRectangleF?(clip), offsetY, offsetX);
    }
    finally
    {
      this.Context.GetCanvas().PopAxisAlignedClip();
    }
  }

  private void Draw(RawRectangleF? clip, float offsetY, float offsetX)
  {
    if (string.IsNullOrEmpty(this.text))
      return;
    if (this.vertical)
    {
      RenderTarget canvas = this.Context.GetCanvas();
      RawMatrix3x2 previousTransform = canvas.Transform;
      float x = this.GetLeft() + offsetX;
      // The origin is the label's bottom-left corner plus the offsets. The 0, -1, 1, 0 terms swap
      // the axes, which is why the layout box takes the height as its width and the width as its
      // height.
      float y = this.GetTop() + this.GetHeight() + offsetY;
      RawMatrix3x2 rotation = new RawMatrix3x2(0.0f, -1f, 1f, 0.0f, x, y);
      this.Context.GetCanvas().Transform = rotation;
      TextLayout layout = new TextLayout(this.Context.GetRenderer(), this.text, this.textFormat, this.GetHeight(), this.GetWidth());
      try
      {
        SolidColorBrush brush = new SolidColorBrush(this.Context.GetCanvas(), this.color);
        try
        {
          this.Context.GetCanvas().DrawTextLayout(new RawVector2(0.0f, 0.0f), layout, brush);
        }
        finally
        {
          brush.Dispose();
        }
      }
      finally
      {
        layout.Dispose();
      }
      // Restores the transform read before the rotation, so later drawing on the canvas is not
      // rotated.
      this.Context.GetCanvas().Transform = previousTransform;
    }
    else
    {
      SolidColorBrush brush = new SolidColorBrush(this.Context.GetCanvas(), this.color);
      try
      {
        RawRectangleF layoutRect = new RawRectangleF(this.Bounds.Left + offsetX, this.Bounds.Top + offsetY, this.Bounds.Right + offsetX, this.Bounds.Bottom + offsetY);
        this.Context.GetCanvas().DrawText(this.text, this.textFormat, layoutRect, brush);
      }
      finally
      {
        brush.Dispose();
      }
    }
  }

  protected override void __n5af86dabf7e77d02b3c1198f(bool disposing)
  {
    // Releases the text format once, and only on an explicit dispose, before the base cleanup
    // runs.
    if (!this.Disposed && disposing && this.textFormat != null)
    {
      this.textFormat.Dispose();
      this.textFormat = (TextFormat) null;
    }
    base.__n5af86dabf7e77d02b3c1198f(disposing);
  }
}
