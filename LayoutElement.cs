/*
 * Base of the chart's drawn elements: a rectangle on the chart (Bounds), set through its left,
 * top, width and height, and the drawing context it paints with. ElementContext carries what the
 * chart host creates for drawing: the Direct2D render target (GetCanvas), the DirectWrite factory
 * (GetRenderer) and the Direct2D factory (GetPalette).
 */
using System;
using System.Drawing;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;

internal abstract class LayoutElement : IDisposable
{
    protected readonly LayoutElement.ElementContext Context;

    protected RawRectangleF Bounds;

    protected bool Disposed;

    protected LayoutElement(LayoutElement.ElementContext context)
    {
        this.Context = context;
    }

    public RawRectangleF GetBounds()
    {
        return this.Bounds;
    }

    public float GetLeft()
    {
        return this.Bounds.Left;
    }

    /// <summary>Moves the element so its left edge is at value; the width stays.</summary>
    public void SetLeft(float value)
    {
        float width = this.GetWidth();
        this.Bounds.Left = value;
        this.Bounds.Right = value + width;
    }

    public float GetTop()
    {
        return this.Bounds.Top;
    }

    /// <summary>Moves the element so its top edge is at value; the height stays.</summary>
    public void SetTop(float value)
    {
        float height = this.GetHeight();
        this.Bounds.Top = value;
        this.Bounds.Bottom = value + height;
    }

    public float GetWidth()
    {
        return this.Bounds.Right - this.Bounds.Left;
    }

    public void SetWidth(float value)
    {
        this.Bounds.Right = this.Bounds.Left + value;
    }

    public float GetHeight()
    {
        return this.Bounds.Bottom - this.Bounds.Top;
    }

    public void SetHeight(float value)
    {
        this.Bounds.Bottom = this.Bounds.Top + value;
    }

    /// <summary>Edges count as inside.</summary>
    public bool ContainsPoint(Point point)
    {
        return point.X >= this.Bounds.Left && point.X <= this.Bounds.Right && point.Y >= this.Bounds.Top && point.Y <= this.Bounds.Bottom;
    }

    /// <summary>Draws the element; the base element has nothing of its own to draw.</summary>
    public virtual void DrawHighlight()
    {
    }

    /// <summary>
    /// Drawn before an element's own content, within area; the base element has nothing of its
    /// own to draw there.
    /// </summary>
    protected virtual void RenderClipped(RawRectangleF area)
    {
    }

    public void Dispose()
    {
        this.__n5af86dabf7e77d02b3c1198f(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>Releases what the element holds; subclasses release their own first.</summary>
    protected virtual void __n5af86dabf7e77d02b3c1198f(bool disposing)
    {
        this.Disposed = true;
    }

    internal sealed class ElementContext
    {
        private readonly RenderTarget canvas;

        private readonly SharpDX.DirectWrite.Factory renderer;

        private readonly SharpDX.Direct2D1.Factory palette;

        public ElementContext(RenderTarget canvas, SharpDX.DirectWrite.Factory renderer, SharpDX.Direct2D1.Factory palette)
        {
            this.canvas = canvas;
            this.renderer = renderer;
            this.palette = palette;
        }

        public RenderTarget GetCanvas()
        {
            return this.canvas;
        }

        public SharpDX.DirectWrite.Factory GetRenderer()
        {
            return this.renderer;
        }

        public SharpDX.Direct2D1.Factory GetPalette()
        {
            return this.palette;
        }
    }
}
