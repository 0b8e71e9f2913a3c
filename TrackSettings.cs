/*
 * One chart marker track, as the chart host configures it: the frequency it sits on (scale), how
 * it is drawn (TrackMode), its label, whether it is active, whether it reads as a delta to another
 * track (linked, with that track's index), whether it is muted, and an offset. The worker stores
 * the level it reads for each trace kind in GetLevels and whether those levels are current with
 * SetIsLocked.
 */
internal sealed class TrackSettings
{
    public enum TrackMode
    {
        NORMAL,
        DETECTOR,
        DISABLED,
        REFERENCE
    }

    private readonly TrackMode mode;

    private double scale;

    private readonly string label;

    private readonly bool isActive;

    private readonly bool isLinked;

    private readonly ushort linkedIndex;

    private readonly bool isMuted;

    private readonly double offset;

    /// <summary>One level per trace kind (TraceData.Mode), -140 until read.</summary>
    private readonly float[] levels = new float[] { -140f, -140f, -140f, -140f, -140f };

    private bool isLocked;

    public TrackSettings(TrackMode mode, double scale, string label, bool isActive, bool isLinked, ushort linkedIndex, bool isMuted, double offset)
    {
        this.mode = mode;
        this.scale = scale;
        this.label = label;
        this.isActive = isActive;
        this.isLinked = isLinked;
        this.linkedIndex = linkedIndex;
        this.isMuted = isMuted;
        this.offset = offset;
    }

    public TrackMode GetMode()
    {
        return mode;
    }

    public double GetScale()
    {
        return scale;
    }

    public void SetScale(double value)
    {
        scale = value;
    }

    public string GetLabel()
    {
        return label;
    }

    public bool GetIsActive()
    {
        return isActive;
    }

    public bool GetIsLinked()
    {
        return isLinked;
    }

    public ushort GetLinkedIndex()
    {
        return linkedIndex;
    }

    public bool GetIsMuted()
    {
        return isMuted;
    }

    public double GetOffset()
    {
        return offset;
    }

    public float[] GetLevels()
    {
        return levels;
    }

    public bool GetIsLocked()
    {
        return isLocked;
    }

    public void SetIsLocked(bool value)
    {
        isLocked = value;
    }

    /// <summary>A copy with its own levels array, so the worker's reads do not reach the original.</summary>
    public TrackSettings Clone2()
    {
        TrackSettings copy = new TrackSettings(mode, scale, label, isActive, isLinked, linkedIndex, isMuted, offset);
        levels.CopyTo(copy.levels, 0);
        copy.isLocked = isLocked;
        return copy;
    }
}
