/// <summary>
/// Holds display and layout settings for one trace: getters return stored fields, and setters
/// update related groups together. Several fields are written by more than one setter, so the last
/// call wins. Scale is written by SetShapeParams, SetRange and SetFlags, and step and baseline by
/// SetRange and SetInsets. SetRange also raises a change flag that ConsumePendingChange reports
/// once and then clears.
/// </summary>
internal sealed class RenderSettings
{
	/// <summary>
	/// Value-type bundle filled by SetRequest; GetRequest returns a copy of it, but the keyframes
	/// list inside is still shared by reference.
	/// </summary>
	public struct ShapeRequest
	{
		public System.Collections.Generic.List<TrackSettings> keyframes;

		public bool isEnabled;

		public TraceData.Mode fillStyle;

		public bool isFilled;

		public bool isClosed;

		public bool isSmooth;

		public int startIndex;

		public int endIndex;

		public int stepCount;
	}

	/// <summary>
	/// Starting values such as this one, opacity and lineWidth hold until a setter replaces them.
	/// </summary>
	private ushort strength = 111;

	private ShapeRequest request;

	private bool isLocked;

	private float lockRatio;

	private TraceData.Alignment mode;

	private double maxValue;

	private double minValue;

	private double offset;

	private float scale;

	private bool isReversed;

	private int startIndex;

	private int endIndex;

	/// <summary>
	/// Set by SetRange and cleared by ConsumePendingChange, so each SetRange is reported to at most
	/// one caller.
	/// </summary>
	private bool pendingChange;

	private bool isVisible;

	private bool isHighlighted;

	private bool isAnimated;

	private bool isFlipped;

	private float minLimit = -1000f;

	private float maxLimit = 1000f;

	private float lowerBound = -140f;

	private float upperBound = 50f;

	private float step = 50f;

	private float baseline = -140f;

	private TraceData.AnalyzerMode shape;

	/// <summary>
	/// Five entries, always filled in place by SetFlags.
	/// </summary>
	private bool[] enabledFlags;

	private uint packedFlags;

	private bool isFilled;

	private TraceData.AmplitudeUnit brushType;

	/// <summary>
	/// Four entries, always filled in place by SetFlags.
	/// </summary>
	private bool[] secondaryFlags;

	private TraceData.Mode fillStyle;

	private LayoutElement.ElementContext shapeKind;

	private float insetLeft;

	private float insetRight;

	private float insetTop;

	private float insetBottom;

	private float startX;

	private float startY;

	private float gap;

	private ushort opacity = 100;

	private PointSeries startColor;

	private PointSeries endColor;

	private System.Collections.Generic.List<MarkerData> segments;

	private bool isClosed;

	private bool isOpen;

	private bool isSmooth;

	private bool isSnap;

	private ushort lineWidth = 14;

	private System.Collections.Generic.List<TrackSettings> keyframes;

	private bool isLooping;

	private bool isPaused;

	private bool isActive;

	/// <summary>
	/// Both flag arrays are created once here so SetFlags can copy into them.
	/// </summary>
	public RenderSettings()
	{
		enabledFlags = new bool[5];
		secondaryFlags = new bool[4];
	}

	public ShapeRequest GetRequest()
	{
		return request;
	}

	public bool IsLocked()
	{
		return isLocked;
	}

	public float GetLockRatio()
	{
		return lockRatio;
	}

	public TraceData.Alignment GetMode()
	{
		return mode;
	}

	public double GetMaxValue()
	{
		return maxValue;
	}

	public ushort GetStrength()
	{
		return strength;
	}

	public double GetMinValue()
	{
		return minValue;
	}

	public double GetOffset()
	{
		return offset;
	}

	public float GetScale()
	{
		return scale;
	}

	public bool IsReversed()
	{
		return isReversed;
	}

	public int GetStartIndex()
	{
		return startIndex;
	}

	public int GetEndIndex()
	{
		return endIndex;
	}

	public bool ConsumePendingChange()
	{
		// Read and clear: a second call returns false until SetRange runs again.
		bool result = pendingChange;
		pendingChange = false;
		return result;
	}

	public bool IsVisible()
	{
		return isVisible;
	}

	public bool IsHighlighted()
	{
		return isHighlighted;
	}

	public bool IsAnimated()
	{
		return isAnimated;
	}

	public bool IsFlipped()
	{
		return isFlipped;
	}

	public float GetMinLimit()
	{
		return minLimit;
	}

	public float GetMaxLimit()
	{
		return maxLimit;
	}

	public float GetLowerBound()
	{
		return lowerBound;
	}

	public float GetUpperBound()
	{
		return upperBound;
	}

	public float GetStep()
	{
		return step;
	}

	public float GetBaseline()
	{
		return baseline;
	}

	public TraceData.AnalyzerMode GetShape()
	{
		return shape;
	}

	public bool[] GetEnabledFlags()
	{
		// Returns the live array, so edits by the caller change these settings, and later SetFlags
		// calls show through to the caller.
		return enabledFlags;
	}

	public uint GetPackedFlags()
	{
		return packedFlags;
	}

	public bool IsFilled()
	{
		return isFilled;
	}

	public TraceData.AmplitudeUnit GetBrushType()
	{
		return brushType;
	}

	public bool[] GetSecondaryFlags()
	{
		return secondaryFlags;
	}

	public TraceData.Mode GetFillStyle()
	{
		return fillStyle;
	}

	public LayoutElement.ElementContext GetShapeKind()
	{
		return shapeKind;
	}

	public float GetInsetLeft()
	{
		return insetLeft;
	}

	public float GetInsetRight()
	{
		return insetRight;
	}

	public float GetInsetTop()
	{
		return insetTop;
	}

	public float GetInsetBottom()
	{
		return insetBottom;
	}

	public float GetStartX()
	{
		return startX;
	}

	public float GetStartY()
	{
		return startY;
	}

	public float GetGap()
	{
		return gap;
	}

	public ushort GetOpacity()
	{
		return opacity;
	}

	internal PointSeries GetStartColor()
	{
		return startColor;
	}

	internal PointSeries GetEndColor()
	{
		return endColor;
	}

	public System.Collections.Generic.List<MarkerData> GetSegments()
	{
		// The same list object passed to SetSegments, not a copy.
		return segments;
	}

	public bool IsClosed()
	{
		return isClosed;
	}

	public bool IsOpen()
	{
		return isOpen;
	}

	public bool IsSmooth()
	{
		return isSmooth;
	}

	public bool IsSnap()
	{
		return isSnap;
	}

	public ushort GetLineWidth()
	{
		return lineWidth;
	}

	public System.Collections.Generic.List<TrackSettings> GetKeyframes()
	{
		return keyframes;
	}

	public bool IsLooping()
	{
		return isLooping;
	}

	public bool IsPaused()
	{
		return isPaused;
	}

	public bool IsActive()
	{
		return isActive;
	}

	public void SetRequest(System.Collections.Generic.List<TrackSettings> keyframes, TraceData.Mode fillStyle, bool isEnabled, bool isFilled, bool isClosed, bool isSmooth, int startIndex, int endIndex, int stepCount)
	{
		// Stores the list reference as given; unlike SetKeyframes, no items are cloned.
		ShapeRequest shapeRequest = default(ShapeRequest);
		shapeRequest.keyframes = keyframes;
		shapeRequest.fillStyle = fillStyle;
		shapeRequest.isEnabled = isEnabled;
		shapeRequest.isFilled = isFilled;
		shapeRequest.isClosed = isClosed;
		shapeRequest.isSmooth = isSmooth;
		shapeRequest.startIndex = startIndex;
		shapeRequest.endIndex = endIndex;
		shapeRequest.stepCount = stepCount;
		request = shapeRequest;
	}

	public void SetLock(bool locked, float ratio)
	{
		isLocked = locked;
		lockRatio = ratio;
	}

	public void SetShapeParams(TraceData.Alignment alignment, double min, ushort strengthValue, double max, float scaleValue, TraceData.AnalyzerMode analyzerMode, double offsetValue)
	{
		mode = alignment;
		minValue = min;
		strength = strengthValue;
		maxValue = max;
		scale = scaleValue;
		shape = analyzerMode;
		offset = offsetValue;
	}

	public void SetRange(bool visible, int start, int end, float stepValue, float baselineValue, bool flipped, bool animated, bool highlighted, float scaleValue)
	{
		isVisible = visible;
		startIndex = start;
		endIndex = end;
		// The limits go back to -1000 and 1000 on every call, whatever the arguments are.
		minLimit = -1000f;
		maxLimit = 1000f;
		// Compared before isFlipped is overwritten; only a change of flipped restores the bounds
		// to -140 and 50, and an unchanged value keeps the current bounds.
		if (isFlipped != flipped)
		{
			lowerBound = -140f;
			upperBound = 50f;
		}
		isFlipped = flipped;
		isAnimated = animated;
		isHighlighted = highlighted;
		baseline = baselineValue;
		step = stepValue;
		pendingChange = true;
		scale = scaleValue;
	}

	public void SetFlags(bool flag0, bool flag1, bool flag2, bool flag3, bool flag4, ushort unit, uint packed, bool filled, bool secondary0, bool secondary1, bool secondary2, bool secondary3, float scaleValue, TraceData.Mode style)
	{
		bool[] array = new bool[5] { flag0, flag1, flag2, flag3, flag4 };
		bool[] array2 = new bool[4] { secondary0, secondary1, secondary2, secondary3 };
		// Copies into the existing arrays instead of replacing them, so references handed out by
		// GetEnabledFlags and GetSecondaryFlags stay valid and see the new values.
		System.Array.Copy(array, enabledFlags, 5);
		System.Array.Copy(array2, secondaryFlags, 4);
		// The raw ushort is cast straight to the enum without checking that it names a defined
		// member.
		brushType = (TraceData.AmplitudeUnit)unit;
		packedFlags = packed;
		isFilled = filled;
		scale = scaleValue;
		fillStyle = style;
	}

	public void SetInsets(LayoutElement.ElementContext kind, float x, float y, float left, float right, float top, float bottom, float gapValue, float stepValue, float baselineValue)
	{
		shapeKind = kind;
		startX = x;
		startY = y;
		insetLeft = left;
		insetRight = right;
		insetTop = top;
		insetBottom = bottom;
		gap = gapValue;
		baseline = baselineValue;
		step = stepValue;
	}

	public void SetOpacity(ushort value)
	{
		opacity = value;
	}

	public void SetSegments(System.Collections.Generic.List<MarkerData> markers, bool closed, bool open, bool snap, ushort width, bool smooth)
	{
		segments = markers;
		isOpen = open;
		isClosed = closed;
		isSmooth = smooth;
		isSnap = snap;
		lineWidth = width;
	}

	public void SetActivity(bool active, bool reversed, bool looping, bool paused)
	{
		isActive = active;
		isReversed = reversed;
		isLooping = looping;
		isPaused = paused;
	}

	public void SetKeyframes(System.Collections.Generic.List<TrackSettings> items)
	{
		// Builds a new list holding Clone2 of each item; a null items argument makes Select throw
		// ArgumentNullException.
		keyframes = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(items, (TrackSettings item) => item.Clone2()));
	}

	public void SetColors(PointSeries value, PointSeries max)
	{
		// Stores the results of Clone instead of the caller's objects; a null argument fails on
		// the Clone call.
		startColor = value.Clone();
		endColor = max.Clone();
	}
}
