/*
 * The label of a DETECTOR marker placed beside its line: the text label itself, the point on the
 * label's edge that the line is joined to (the anchor), and the rounded rectangle drawn around
 * the label as its highlight.
 */
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;

internal sealed class Callout
{
    private readonly TextLabel label;

    private readonly ushort track;

    private float anchorX;

    private float anchorY;

    private RoundedRectangle highlightShape;

    /// <summary>The label starts at the line's x and the chart's top; the worker then places it.</summary>
    public Callout(LayoutElement.ElementContext context, string text, ushort track, float lineX, RawColor4 color, float top)
    {
        this.track = track;
        this.label = new TextLabel(context, text, lineX, top, color, false, false, -1, StartupMarker.HorizontalAlign.Left, StartupMarker.VerticalAlign.Top);
    }

    public TextLabel GetLabel()
    {
        return label;
    }

    public void SetAnchorX(float value)
    {
        anchorX = value;
    }

    public void SetAnchorY(float value)
    {
        anchorY = value;
    }

    public void SetHighlightShape(RoundedRectangle value)
    {
        highlightShape = value;
    }
}
