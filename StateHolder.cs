/// <summary>
/// A plain holder that starts with an empty PointSeries, both buffers null and initialized false.
/// Nothing ties the flag to whether the buffers are set; callers keep them consistent.
/// </summary>
internal sealed class StateHolder
{
	private PointSeries state;

	private PolyLine primaryBuffer;

	private PolyLine secondaryBuffer;

	private bool initialized;

	public StateHolder()
	{
		initialized = false;
		state = new PointSeries();
	}

	public PointSeries GetState()
	{
		return state;
	}

	public void SetState(PointSeries value)
	{
		state = value;
	}

	public PolyLine GetPrimaryBuffer()
	{
		return primaryBuffer;
	}

	public void SetPrimaryBuffer(PolyLine value)
	{
		primaryBuffer = value;
	}

	public PolyLine GetSecondaryBuffer()
	{
		return secondaryBuffer;
	}

	public void SetSecondaryBuffer(PolyLine value)
	{
		secondaryBuffer = value;
	}

	public bool IsInitialized()
	{
		return initialized;
	}

	public void SetInitialized(bool value)
	{
		initialized = value;
	}
}
