/*
 * Base for drawn elements that can take pointer hits. HitTest needs both the hitTestable flag
 * given at construction and ContainsPoint, while Enabled only controls drawing.
 */
using System.Drawing;

internal abstract class PointerTargetBase : LayoutElement
{
    private bool hitTestable;
    private int layer = -1;
    protected bool Enabled = true;

    public abstract void DrawContent();

    public PointerTargetBase(LayoutElement.ElementContext context, bool hitTestable, int layer) : base(context)
    {
        this.hitTestable = hitTestable;
        this.layer = layer;
    }

    public int GetLayer()
    {
        return layer;
    }

    public void SetLayer(int value)
    {
        layer = value;
    }

    public bool IsEnabled()
    {
        return Enabled;
    }

    public void SetEnabled(bool value)
    {
        Enabled = value;
    }

    public bool HitTest(Point point)
    {
        return hitTestable && ContainsPoint(point);
    }

    public override void DrawHighlight()
    {
        // A disabled element draws nothing. Otherwise drawing is clipped to Bounds through
        // RenderClipped before the subclass's DrawContent runs.
        if (Enabled)
        {
            RenderClipped(Bounds);
            DrawContent();
        }
    }

    protected override void __n5af86dabf7e77d02b3c1198f(bool disposing)
    {
        base.__n5af86dabf7e77d02b3c1198f(disposing);
    }
}
