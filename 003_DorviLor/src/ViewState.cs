/// <summary>
/// Typed accessors over the slot layout given by ChannelBase2.ViewStateLayout: two points in slots
/// 0 and 2, two ints in slots 3 and 4, a mode in slot 5 and a flag in slot 6, all read and written
/// by slot number through the base class.
/// </summary>
internal sealed class ViewState : ChannelBase2
{
    public ViewState(NativeDrawingContext context) : base(context, ChannelBase2.ViewStateLayout)
    {
    }

    public PackedPoint GetRoot()
    {
        return GetPoint(0);
    }

    public void SetRoot(PackedPoint value)
    {
        SetValue(0, value);
    }

    public PackedPoint GetChild()
    {
        return GetPoint(2);
    }

    public void SetChild(PackedPoint value)
    {
        SetValue(2, value);
    }

    /// <summary>
    /// Slot 3 is stored unsigned, and the unchecked casts round-trip any int, so a count of -1 is
    /// stored as 4294967295 and reads back as -1.
    /// </summary>
    public int GetCount()
    {
        return (int)GetUInt32(3);
    }

    public void SetCount(int value)
    {
        SetValue(3, (uint)value);
    }

    public int GetIndex()
    {
        return (int)GetUInt32(4);
    }

    public void SetIndex(int value)
    {
        SetValue(4, (uint)value);
    }

    public void SetMode(ViewMode value)
    {
        this.SetEnum<ViewMode>(5, value);
    }

    public bool GetEnabled()
    {
        return GetBoolean(6);
    }

    public void SetEnabled(bool value)
    {
        SetValue(6, value);
    }
}
