/// <summary>
/// Gives typed accessors over a ChannelBase2 of LineKind: the start Vector4 is slot 0 and the end
/// Vector4 is slot 1.
/// </summary>
internal sealed class LineData : ChannelBase2
{
	public LineData(NativeDrawingContext context) : base(context, ChannelBase2.LineKind)
	{
	}

	public Vector4 GetStart()
	{
		return this.GetVector4(0);
	}

	public void SetStart(Vector4 start)
	{
		this.SetValue(0, start);
	}

	public Vector4 GetEnd()
	{
		return this.GetVector4(1);
	}

	public void SetEnd(Vector4 end)
	{
		this.SetValue(1, end);
	}
}
