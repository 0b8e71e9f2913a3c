/// <summary>
/// Channel object built with ChannelBase2.aduv that takes five values in fixed slots through hmx
/// and hmy. The slots are 0 for the primary target, 1 for the primary source, 2 for the secondary
/// target, 3 for the secondary source and 4 for the options. Only the two targets are also kept in
/// fields.
/// </summary>
internal sealed class RoutingUpdate : ChannelBase2
{
    private NativeKeyHandle tSequencerItemType;

    private NativeKeyHandle tDestinationAddress;

    public RoutingUpdate(NativeDrawingContext context)
        : base(context, ChannelBase2.aduv)
    {
    }

    public void SetPrimaryTarget(NativeKeyHandle value)
    {
        tSequencerItemType = value;
        this.hmx<NativeKeyHandle>(0, tSequencerItemType);
    }

    public void SetPrimarySource(SourceRef source)
    {
        this.hmy<SourceRef>(1, source);
    }

    public void SetSecondaryTarget(NativeKeyHandle value)
    {
        tDestinationAddress = value;
        this.hmx<NativeKeyHandle>(2, tDestinationAddress);
    }

    public void SetSecondarySource(SourceRef source)
    {
        this.hmy<SourceRef>(3, source);
    }

    public void SetOptions(OptionSet options)
    {
        this.hmy<OptionSet>(4, options);
    }
}
