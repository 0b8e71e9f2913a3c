/// <summary>
/// Bundles a CurvePoint context, a KeyHolder, a primary and an optional secondary CoordinatePoint,
/// and an optional byte payload into one record whose fields are set only during construction. All
/// constructors funnel into the five-argument one. Those taking an ITreeElement wrap it in a new
/// KeyHolder, and an omitted secondary key or payload becomes null. ToKeyParameters reads back
/// through the holder's yqt. CreateMessage builds a new PayloadWrapper from the context and payload
/// on each call. Cast returns null instead of throwing when given any other object.
/// </summary>
internal sealed class KeyExchangeData
{
	private byte[] payload;

	private CurvePoint context;

	private CoordinatePoint primaryKey;

	private CoordinatePoint secondaryKey;

	private KeyHolder keyHolder;

	public KeyExchangeData(CurvePoint context, ITreeElement element, CoordinatePoint primaryKey)
		: this(context, element, primaryKey, null, null)
	{
	}

	public KeyExchangeData(CurvePoint context, KeyHolder keyHolder, CoordinatePoint primaryKey, CoordinatePoint secondaryKey)
		: this(context, keyHolder, primaryKey, secondaryKey, null)
	{
	}

	public KeyExchangeData(CurvePoint context, ITreeElement element, CoordinatePoint primaryKey, CoordinatePoint secondaryKey)
		: this(context, element, primaryKey, secondaryKey, null)
	{
	}

	public KeyExchangeData(CurvePoint context, ITreeElement element, CoordinatePoint primaryKey, CoordinatePoint secondaryKey, byte[] payload)
		: this(context, new KeyHolder(element), primaryKey, secondaryKey, payload)
	{
	}

	public KeyExchangeData(CurvePoint context, KeyHolder keyHolder, CoordinatePoint primaryKey, CoordinatePoint secondaryKey, byte[] payload)
	{
		SetContext(context);
		SetKeyHolder(keyHolder);
		SetPrimaryKey(primaryKey);
		SetSecondaryKey(secondaryKey);
		this.payload = payload;
	}

	public static KeyExchangeData Cast(object value)
	{
		if (value is KeyExchangeData result)
		{
			return result;
		}
		return null;
	}

	public CurvePoint GetContext()
	{
		return context;
	}

	private void SetContext(CurvePoint value)
	{
		context = value;
	}

	public ITreeElement ToKeyParameters()
	{
		return GetKeyHolder().yqt();
	}

	public CoordinatePoint GetPrimaryKey()
	{
		return primaryKey;
	}

	private void SetPrimaryKey(CoordinatePoint value)
	{
		primaryKey = value;
	}

	public CoordinatePoint GetSecondaryKey()
	{
		return secondaryKey;
	}

	private void SetSecondaryKey(CoordinatePoint value)
	{
		secondaryKey = value;
	}

	public byte[] GetPayload()
	{
		return payload;
	}

	public PayloadWrapper CreateMessage()
	{
		return new PayloadWrapper(GetContext(), payload);
	}

	public KeyHolder GetKeyHolder()
	{
		return keyHolder;
	}

	private void SetKeyHolder(KeyHolder value)
	{
		keyHolder = value;
	}
}
