/*
 * One marker line of a chart frame: the track it belongs to, its text, the y position of the
 * marker on each trace kind (-1 where not shown), its x position and how it is drawn. A DETECTOR
 * marker also carries the callout placed beside it. TextColor is the colour of a marker's own text.
 */
using SharpDX.Mathematics.Interop;

internal sealed class PlotTrace : System.IDisposable
{
    public static readonly RawColor4 TextColor = new RawColor4(1f, 1f, 1f, 1f);

    private readonly LayoutElement.ElementContext context;

    private readonly ushort track;

    private readonly string text;

    private readonly float[] positions;

    private readonly float x;

    private readonly float y;

    private TrackSettings.TrackMode mode;

    private bool visible;

    private RawColor4 color = TextColor;

    private Callout callout;

    public PlotTrace(LayoutElement.ElementContext context, ushort track, string text, float[] positions, float x, float y, TrackSettings.TrackMode mode)
    {
        this.context = context;
        this.track = track;
        this.text = text;
        this.positions = positions;
        this.x = x;
        this.y = y;
        this.mode = mode;
    }

    public void SetCallout(Callout value)
    {
        callout = value;
    }

    public void SetMode(TrackSettings.TrackMode value)
    {
        mode = value;
    }

    public TrackSettings.TrackMode GetMode()
    {
        return mode;
    }

    /// <summary>Whether the marker is drawn.</summary>
    public void SetVisible(bool value)
    {
        visible = value;
    }

    public string GetText()
    {
        return text;
    }

    public RawColor4 GetColor()
    {
        return color;
    }

    public void SetColor(RawColor4 value)
    {
        color = value;
    }

    public float GetX()
    {
        return x;
    }

    public ushort GetTrack()
    {
        return track;
    }

    /// <summary>Releases the callout's label.</summary>
    public void Dispose()
    {
        callout?.GetLabel().Dispose();
        callout = null;
    }
}
