/*
 * Holds the spectrum chart's display state shared between producer threads and the renderer.
 * Producers call ApplyFrame, SetPendingLevel, SetSectors, SetSummary and the SetPending methods
 * under syncRoot. The renderer takes a frame with TryDrain or a TryTake method, each of which
 * hands over what it finds and then empties the frame buffers through Reset. Staged settings reach
 * the volatile fields only when CommitPending or CommitSettings runs, and the getters then read
 * them without locking. Most failures are appended to a text log instead of thrown, and Counters
 * tracks activity until TakeCounterReport clears it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SharpDX.Mathematics.Interop;

internal sealed class ChartState
{
	/// <summary>
	/// updateCount rises for each incoming frame, level or sector set, and replaceCount when that
	/// update overwrote data still holding lines. lookupCount rises for each drain attempt, and
	/// missCount when an attempt found nothing.
	/// </summary>
	public struct Counters
	{
		public uint replaceCount;

		public uint updateCount;

		public uint lookupCount;

		public uint missCount;
	}

	private volatile float minValue = -1000f;

	private volatile float maxValue = 1000f;

	private volatile float defaultLowLevel = -140f;

	private volatile float defaultHighLevel = 50f;

	private volatile ushort capacity = 100;

	private volatile ushort columns = 14;

	private volatile float ceiling = 50f;

	private volatile float floor = -140f;

	/// <summary>
	/// stepCount defaults to 111 and, together with baseValue and stepSize, sets GetComputedExtent.
	/// </summary>
	private ushort stepCount = 111;

	/// <summary>
	/// -240 is the value for "no level waiting". TryDrain skips the level case while pendingLevel
	/// equals it, and the other PrintPageData results carry it in their level slot.
	/// </summary>
	private float pendingLevel = -240f;

	private string errorLog = string.Empty;

	/// <summary>
	/// The staged settings below stay null until a SetPending method stores one. CommitPending
	/// copies nine of them and clears them; CommitSettings does the same for pendingSettings and
	/// pendingFlags.
	/// </summary>
	private RenderSettings pendingInfo;

	private RenderSettings pendingStatus;

	private RenderSettings pendingDisplay;

	private RenderSettings pendingTrack;

	private RenderSettings pendingRoute;

	private RenderSettings pendingZoom;

	private RenderSettings pendingList;

	private RenderSettings pendingFlags;

	private RenderSettings pendingSeries;

	private RenderSettings pendingPilot;

	private RenderSettings pendingSettings;

	private ActiveSource activeSource;

	private MapSurface primarySurface;

	private SignalProfile signalProfile;

	private List<LabelPainter> labelPainters;

	private StateHolder stateHolder;

	private List<RawRectangleF>[] sectorRects;

	private List<string>[] sectorNames;

	private PageLayout pageLayout;

	private MapSurface overlaySurface;

	/// <summary>
	/// The volatile fields below are written mostly during commits under syncRoot but are read by
	/// the getters without the lock. A reader therefore sees each value on its own, not a matching
	/// set.
	/// </summary>
	private volatile bool isReady;

	private volatile bool isPaused;

	private volatile float scale;

	private volatile List<TrackSettings> tracks;

	private volatile bool isEnabled;

	private volatile bool isVisible;

	private volatile bool hasNames;

	private volatile int firstIndex;

	private volatile int lastIndex;

	private volatile TraceData.Mode primaryStyle;

	private volatile TraceData.Mode secondaryStyle;

	private bool hasCapture;

	private volatile bool[] flags;

	private bool isSelected;

	private volatile int minLevel;

	private volatile int maxLevel;

	private volatile bool pendingClear;

	private volatile bool isHighlighted;

	private volatile bool isFrozen;

	private volatile bool isLocked;

	private volatile bool isHidden;

	private LayoutElement.ElementContext mode;

	private volatile float leftOffset;

	private volatile float rightOffset;

	private volatile float topOffset;

	private volatile float bottomOffset;

	private volatile float gapHeight;

	private volatile float gapWidth;

	private volatile float spacing;

	private volatile PointSeries firstRoute;

	private volatile PointSeries secondRoute;

	private volatile List<MarkerData> markers;

	private volatile bool isAnimated;

	private volatile bool isScaled;

	private volatile bool isRotated;

	private volatile bool isMirrored;

	private volatile List<TrackSettings> paths;

	private volatile int trackCount;

	/// <summary>
	/// Guards the frame buffers, the staged settings and the counters.
	/// </summary>
	private readonly object syncRoot;

	/// <summary>
	/// Owned copy of the last frame image: ApplyFrame stores a clone and ReleaseResources disposes
	/// it.
	/// </summary>
	private Bitmap frameBitmap;

	private volatile TraceData.Alignment units;

	private volatile bool[] maskFlags;

	private volatile uint version;

	private volatile bool hasMeasure;

	private volatile TraceData.AmplitudeUnit format;

	private double stepSize;

	private double baseValue;

	private double extent;

	private float ratio;

	private TraceData.AnalyzerMode projection;

	private bool isBusy;

	private bool isRecording;

	private Counters counters;

	/// <summary>
	/// The volatile lists and arrays start null, so the list getters return null until the first
	/// commit.
	/// </summary>
	public ChartState()
	{
		syncRoot = new object();
		maskFlags = null;
		counters = default(Counters);
		tracks = null;
		paths = null;
		flags = null;
		markers = null;
		secondRoute = null;
		firstRoute = null;
	}

	public bool GetIsReady()
	{
		return isReady;
	}

	public bool GetIsPaused()
	{
		return isPaused;
	}

	public float GetScale()
	{
		return scale;
	}

	public List<TrackSettings> GetTracks()
	{
		return tracks;
	}

	public bool GetIsEnabled()
	{
		return isEnabled;
	}

	public bool GetIsVisible()
	{
		return isVisible;
	}

	public bool GetHasNames()
	{
		return hasNames;
	}

	public int GetFirstIndex()
	{
		return firstIndex;
	}

	public int GetLastIndex()
	{
		return lastIndex;
	}

	public TraceData.Mode GetPrimaryStyle()
	{
		return primaryStyle;
	}

	public void SetPrimaryStyle(TraceData.Mode value)
	{
		primaryStyle = value;
	}

	public TraceData.Mode GetSecondaryStyle()
	{
		return secondaryStyle;
	}

	public void SetSecondaryStyle(TraceData.Mode value)
	{
		secondaryStyle = value;
	}

	public bool GetHasCapture()
	{
		return hasCapture;
	}

	public bool[] GetFlags()
	{
		return flags;
	}

	public bool GetIsSelected()
	{
		return isSelected;
	}

	public int GetMinLevel()
	{
		return minLevel;
	}

	public int GetMaxLevel()
	{
		return maxLevel;
	}

	/// <summary>
	/// Returns true once per set. The flag is cleared on read, so a second call returns false until
	/// CommitPending sets it again from pendingDisplay.
	/// </summary>
	public bool TakePendingClear()
	{
		bool result = pendingClear;
		pendingClear = false;
		return result;
	}

	public bool GetIsHighlighted()
	{
		return isHighlighted;
	}

	public bool GetIsFrozen()
	{
		return isFrozen;
	}

	public bool GetIsLocked()
	{
		return isLocked;
	}

	public bool GetIsHidden()
	{
		return isHidden;
	}

	public float GetMinValue()
	{
		return minValue;
	}

	public void SetMinValue(float value)
	{
		minValue = value;
	}

	public float GetMaxValue()
	{
		return maxValue;
	}

	public void SetMaxValue(float value)
	{
		maxValue = value;
	}

	public float GetDefaultLowLevel()
	{
		return defaultLowLevel;
	}

	public void SetDefaultLowLevel(float value)
	{
		defaultLowLevel = value;
	}

	public float GetDefaultHighLevel()
	{
		return defaultHighLevel;
	}

	public void SetDefaultHighLevel(float value)
	{
		defaultHighLevel = value;
	}

	public ushort GetCapacity()
	{
		return capacity;
	}

	public LayoutElement.ElementContext GetMode()
	{
		return mode;
	}

	public float GetLeftOffset()
	{
		return leftOffset;
	}

	public float GetRightOffset()
	{
		return rightOffset;
	}

	public float GetTopOffset()
	{
		return topOffset;
	}

	public float GetBottomOffset()
	{
		return bottomOffset;
	}

	public float GetGapHeight()
	{
		return gapHeight;
	}

	public float GetGapWidth()
	{
		return gapWidth;
	}

	public float GetSpacing()
	{
		return spacing;
	}

	internal PointSeries GetFirstRoute()
	{
		return firstRoute;
	}

	internal PointSeries GetSecondRoute()
	{
		return secondRoute;
	}

	public List<MarkerData> GetMarkers()
	{
		return markers;
	}

	public bool GetIsAnimated()
	{
		return isAnimated;
	}

	public bool GetIsScaled()
	{
		return isScaled;
	}

	public bool GetIsRotated()
	{
		return isRotated;
	}

	public bool GetIsMirrored()
	{
		return isMirrored;
	}

	public ushort GetColumns()
	{
		return columns;
	}

	public int GetTrackCount()
	{
		return trackCount;
	}

	public TraceData.Alignment GetUnits()
	{
		return units;
	}

	public bool[] GetMaskFlags()
	{
		return maskFlags;
	}

	public void SetMaskFlags(bool[] value)
	{
		maskFlags = value;
	}

	public uint GetVersion()
	{
		return version;
	}

	public bool GetHasMeasure()
	{
		return hasMeasure;
	}

	public TraceData.AmplitudeUnit GetFormat()
	{
		return format;
	}

	public float GetCeiling()
	{
		return ceiling;
	}

	public void SetCeiling(float value)
	{
		ceiling = value;
	}

	public float GetFloor()
	{
		return floor;
	}

	public double GetBaseValue()
	{
		return baseValue;
	}

	/// <summary>
	/// Example: baseValue 5160, stepSize 0.5 and the default stepCount 111 give 5160 + 55.5 =
	/// 5215.5.
	/// </summary>
	public double GetComputedExtent()
	{
		return baseValue + stepSize * stepCount;
	}

	public double GetExtent()
	{
		return extent;
	}

	public float GetRatio()
	{
		return ratio;
	}

	public TraceData.AnalyzerMode GetProjection()
	{
		return projection;
	}

	public bool GetIsBusy()
	{
		return isBusy;
	}

	public bool GetIsRecording()
	{
		return isRecording;
	}

	/// <summary>
	/// Returns all the text gathered since the last call and starts a new, empty log.
	/// </summary>
	public string TakeErrorLog()
	{
		lock (syncRoot)
		{
			string result = errorLog;
			errorLog = string.Empty;
			return result;
		}
	}

	/// <summary>
	/// Runs ReleaseResources when the object is collected; a failure there goes to the error log
	/// instead of escaping the finalizer.
	/// </summary>
	~ChartState()
	{
		try
		{
			ReleaseResources();
		}
		catch (Exception ex)
		{
			AppendError(ObfuscatedStringCache.GetString(667321512) + ex.ToString());
		}
	}

	/// <summary>
	/// Only frameBitmap is disposed here; the other references are dropped without Dispose. The
	/// staged settings and pendingLevel are left as they are.
	/// </summary>
	private void ReleaseResources()
	{
		activeSource = null;
		primarySurface = null;
		labelPainters = null;
		overlaySurface = null;
		signalProfile = null;
		pageLayout = null;
		sectorRects = null;
		sectorNames = null;
		frameBitmap?.Dispose();
		frameBitmap = null;
		stateHolder = null;
	}

	private void Reset()
	{
		ReleaseResources();
	}

	public bool IsErrorLogEmpty()
	{
		return string.IsNullOrEmpty(errorLog);
	}

	private void AppendError(string message)
	{
		lock (syncRoot)
		{
			errorLog = errorLog + message + Environment.NewLine;
		}
	}

	/// <summary>
	/// The flags are checked in order: display first, then level, then holder. Only when all three
	/// are false is a full frame built, and that needs at least one line whose GetSegmentCount value
	/// is zero or more. Reset runs afterwards in every case, so buffered frame data is dropped even
	/// when nothing qualified.
	/// </summary>
	public bool TryDrain(out PrintPageData data, bool displayOnly, bool levelOnly, bool holderOnly)
	{
		data = null;
		bool result = false;
		try
		{
			lock (syncRoot)
			{
				counters.lookupCount++;
				if (displayOnly)
				{
					if (frameBitmap != null || signalProfile != null)
					{
						data = new PrintPageData(null, null, null, null, null, frameBitmap, null, signalProfile, null, null, -240f);
					}
				}
				else if (levelOnly)
				{
					if (pendingLevel != -240f)
					{
						data = new PrintPageData(null, null, null, null, null, null, null, null, null, null, pendingLevel);
					}
				}
				else if (holderOnly)
				{
					if (stateHolder != null)
					{
						data = new PrintPageData(null, null, null, null, null, null, null, null, null, stateHolder, -240f);
					}
				}
				else if (activeSource != null && activeSource.GetLines().Any((PolyLine item) => item != null && item.GetSegmentCount() >= 0))
				{
					data = new PrintPageData(activeSource, primarySurface, overlaySurface, null, null, frameBitmap, null, signalProfile, labelPainters, stateHolder, -240f);
				}
				Reset();
			}
			// missCount rises whenever no data was built, including a skipped level or an empty
			// buffer.
			result = data != null;
			if (!result)
			{
				lock (syncRoot)
				{
					counters.missCount++;
				}
			}
			return result;
		}
		catch (Exception ex)
		{
			// If an exception occurs, result still holds false, so the caller sees a miss with
			// null data and the message lands in the error log.
			data = null;
			AppendError(ObfuscatedStringCache.GetString(667321564) + ex.ToString());
			return result;
		}
	}

	/// <summary>
	/// A freshly built PrintPageData is never null, so this returns true unless an exception
	/// occurs, even when both the bitmap and the profile are null.
	/// </summary>
	public bool TryTakeDisplay(out PrintPageData data)
	{
		data = null;
		try
		{
			lock (syncRoot)
			{
				data = new PrintPageData(null, null, null, null, null, frameBitmap, null, signalProfile, null, null, -240f);
				Reset();
			}
			return data != null;
		}
		catch (Exception ex)
		{
			data = null;
			AppendError(ObfuscatedStringCache.GetString(667321564) + ex.ToString());
			return false;
		}
	}

	/// <summary>
	/// Hands over only the signal profile. Like TryTakeDisplay it returns true unless an exception
	/// occurs, and Reset then clears the whole frame.
	/// </summary>
	public bool TryTakeOverlay(out PrintPageData data)
	{
		data = null;
		try
		{
			lock (syncRoot)
			{
				data = new PrintPageData(null, null, null, null, null, null, null, signalProfile, null, null, -240f);
				Reset();
			}
			return data != null;
		}
		catch (Exception ex)
		{
			data = null;
			AppendError(ObfuscatedStringCache.GetString(667321621) + ex.ToString());
			return false;
		}
	}

	public bool TryTakeSummary(out PrintPageData data)
	{
		data = null;
		try
		{
			lock (syncRoot)
			{
				// Only a layout with at least one item is returned, yet Reset clears the buffers
				// either way.
				if (pageLayout != null && pageLayout.GetRows().Count > 0)
				{
					data = new PrintPageData(null, null, null, null, null, null, pageLayout, null, null, null, -240f);
				}
				Reset();
			}
			return data != null;
		}
		catch (Exception ex)
		{
			data = null;
			AppendError(ObfuscatedStringCache.GetString(667321678) + ex.ToString());
			return false;
		}
	}

	public bool TryTakeSectors(out PrintPageData data)
	{
		bool result = false;
		data = null;
		try
		{
			lock (syncRoot)
			{
				counters.lookupCount++;
				// Count >= 0 holds for any list, so a single non-null list in the array is enough.
				if (sectorRects != null && sectorRects.Any((List<RawRectangleF> list) => list != null && list.Count >= 0))
				{
					data = new PrintPageData(null, null, null, sectorNames, sectorRects, null, null, null, null, null, -240f);
				}
				Reset();
			}
			result = data != null;
			if (!result)
			{
				lock (syncRoot)
				{
					counters.missCount++;
				}
			}
			return result;
		}
		catch (Exception ex)
		{
			data = null;
			AppendError(ObfuscatedStringCache.GetString(667321736) + ex.ToString());
			return result;
		}
	}

	/// <summary>
	/// Takes ownership of every argument: the earlier surfaces, painters and bitmap are disposed
	/// before they are replaced. The given bitmap is cloned and then disposed, so the caller must
	/// not use it after this call.
	/// </summary>
	internal void ApplyFrame(ActiveSource source, MapSurface surface, MapSurface overlay, Bitmap bitmap, SignalProfile profile, List<LabelPainter> painters, StateHolder holder)
	{
		try
		{
			lock (syncRoot)
			{
				counters.updateCount++;
				// The replace count rises only when the source being replaced still had a non-null
				// line.
				if (activeSource != null && activeSource.GetLines().Any((PolyLine item) => item != null))
				{
					counters.replaceCount++;
				}
				activeSource = null;
				activeSource = source;
				primarySurface?.Dispose();
				primarySurface = null;
				primarySurface = surface;
				overlaySurface?.Dispose();
				overlaySurface = null;
				overlaySurface = overlay;
				if (labelPainters != null)
				{
					foreach (LabelPainter item in labelPainters)
					{
						item?.Dispose();
					}
					labelPainters.Clear();
					labelPainters = null;
				}
				labelPainters = painters;
				stateHolder = null;
				stateHolder = holder;
				frameBitmap?.Dispose();
				frameBitmap = null;
				// The clone gives this class an image whose lifetime it controls, independent of
				// the caller's bitmap, which is disposed on the next line.
				frameBitmap = (Bitmap)bitmap?.Clone();
				bitmap?.Dispose();
				signalProfile = null;
				signalProfile = profile;
			}
		}
		catch (Exception ex)
		{
			AppendError(ObfuscatedStringCache.GetString(667321795) + ex.ToString());
		}
	}

	/// <summary>
	/// Counted as an update, just like a frame. The level then waits for a level-only TryDrain.
	/// </summary>
	internal void SetPendingLevel(float level)
	{
		try
		{
			lock (syncRoot)
			{
				counters.updateCount++;
				if (activeSource != null && activeSource.GetLines().Any((PolyLine item) => item != null))
				{
					counters.replaceCount++;
				}
				pendingLevel = level;
			}
		}
		catch (Exception ex)
		{
			AppendError(ObfuscatedStringCache.GetString(667321795) + ex.ToString());
		}
	}

	/// <summary>
	/// Replaces both arrays together. A replacement is counted when the earlier rects array still
	/// had a non-null list.
	/// </summary>
	internal void SetSectors(List<RawRectangleF>[] rects, List<string>[] names)
	{
		try
		{
			lock (syncRoot)
			{
				counters.updateCount++;
				if (sectorRects != null && sectorRects.Any((List<RawRectangleF> list) => list != null))
				{
					counters.replaceCount++;
				}
				sectorNames = names;
				sectorRects = rects;
			}
		}
		catch (Exception ex)
		{
			AppendError(ObfuscatedStringCache.GetString(667321846) + ex.ToString());
		}
	}

	internal void SetSummary(PageLayout layout)
	{
		try
		{
			lock (syncRoot)
			{
				pageLayout = layout;
			}
		}
		catch (Exception ex)
		{
			AppendError(ObfuscatedStringCache.GetString(667321883) + ex.ToString());
		}
	}

	/// <summary>
	/// Copies the start frequency, step count, step size and mode from the analyzer settings, and
	/// resets units to its default.
	/// </summary>
	internal void ApplyProfile(AnalyzerSettings settings)
	{
		try
		{
			lock (syncRoot)
			{
				baseValue = settings.StartFrequencyMHz;
				stepCount = settings.FreqSpectrumSteps;
				stepSize = settings.StepFrequencyMHz;
				projection = settings.Mode;
				units = default(TraceData.Alignment);
			}
		}
		catch (Exception ex)
		{
			AppendError(ObfuscatedStringCache.GetString(667321943) + ex.ToString());
		}
	}

	/// <summary>
	/// Each SetPending method only stores the object under the lock. Nothing visible changes until
	/// a commit, and a second call before then replaces the first.
	/// </summary>
	public void SetPendingInfo(RenderSettings settings)
	{
		lock (syncRoot)
		{
			pendingInfo = settings;
		}
	}

	public void SetPendingStatus(RenderSettings settings)
	{
		lock (syncRoot)
		{
			pendingStatus = settings;
		}
	}

	public void SetPendingSettings(RenderSettings settings)
	{
		lock (syncRoot)
		{
			pendingSettings = settings;
		}
	}

	public void SetPendingDisplay(RenderSettings settings)
	{
		lock (syncRoot)
		{
			pendingDisplay = settings;
		}
	}

	public void SetPendingTrack(RenderSettings settings)
	{
		lock (syncRoot)
		{
			pendingTrack = settings;
		}
	}

	public void SetPendingRoute(RenderSettings settings)
	{
		lock (syncRoot)
		{
			pendingRoute = settings;
		}
	}

	public void SetPendingZoom(RenderSettings settings)
	{
		lock (syncRoot)
		{
			pendingZoom = settings;
		}
	}

	public void SetPendingList(RenderSettings settings)
	{
		lock (syncRoot)
		{
			pendingList = settings;
		}
	}

	public void SetPendingFlags(RenderSettings settings)
	{
		lock (syncRoot)
		{
			pendingFlags = settings;
		}
	}

	public void SetPendingSeries(RenderSettings settings)
	{
		lock (syncRoot)
		{
			pendingSeries = settings;
		}
	}

	public void SetPendingPilot(RenderSettings settings)
	{
		lock (syncRoot)
		{
			pendingPilot = settings;
		}
	}

	/// <summary>
	/// Applies the staged objects in a fixed order, so later blocks win where fields overlap.
	/// pendingTrack's ratio replaces pendingDisplay's, and pendingRoute's floor and ceiling replace
	/// pendingDisplay's. The finally block clears all nine even if a getter throws, so a failure
	/// leaves a partly applied set and the exception reaches the caller.
	/// </summary>
	internal void CommitPending()
	{
		lock (syncRoot)
		{
			try
			{
				if (pendingInfo != null)
				{
					tracks = null;
					tracks = pendingInfo.GetRequest().keyframes;
					primaryStyle = pendingInfo.GetRequest().fillStyle;
					isReady = pendingInfo.GetRequest().isEnabled;
					isEnabled = pendingInfo.GetRequest().isFilled;
					isVisible = pendingInfo.GetRequest().isClosed;
					hasNames = pendingInfo.GetRequest().isSmooth;
					firstIndex = pendingInfo.GetRequest().startIndex;
					trackCount = pendingInfo.GetRequest().endIndex;
					lastIndex = pendingInfo.GetRequest().stepCount;
				}
				if (pendingStatus != null)
				{
					isPaused = pendingStatus.IsLocked();
					scale = pendingStatus.GetLockRatio();
				}
				if (pendingDisplay != null)
				{
					isHighlighted = pendingDisplay.IsVisible();
					minLevel = pendingDisplay.GetStartIndex();
					maxLevel = pendingDisplay.GetEndIndex();
					minValue = pendingDisplay.GetMinLimit();
					maxValue = pendingDisplay.GetMaxLimit();
					defaultLowLevel = pendingDisplay.GetLowerBound();
					defaultHighLevel = pendingDisplay.GetUpperBound();
					isHidden = pendingDisplay.IsFlipped();
					isLocked = pendingDisplay.IsAnimated();
					isFrozen = pendingDisplay.IsHighlighted();
					floor = pendingDisplay.GetBaseline();
					ceiling = pendingDisplay.GetStep();
					// Set here from pendingDisplay and later read once through TakePendingClear.
					pendingClear = pendingDisplay.ConsumePendingChange();
					ratio = pendingDisplay.GetScale();
				}
				if (pendingTrack != null)
				{
					maskFlags = null;
					maskFlags = pendingTrack.GetEnabledFlags();
					flags = null;
					flags = pendingTrack.GetSecondaryFlags();
					format = pendingTrack.GetBrushType();
					version = pendingTrack.GetPackedFlags();
					hasMeasure = pendingTrack.IsFilled();
					ratio = pendingTrack.GetScale();
					secondaryStyle = pendingTrack.GetFillStyle();
				}
				if (pendingRoute != null)
				{
					mode = pendingRoute.GetShapeKind();
					gapHeight = pendingRoute.GetStartX();
					gapWidth = pendingRoute.GetStartY();
					leftOffset = pendingRoute.GetInsetLeft();
					rightOffset = pendingRoute.GetInsetRight();
					topOffset = pendingRoute.GetInsetTop();
					bottomOffset = pendingRoute.GetInsetBottom();
					spacing = pendingRoute.GetGap();
					floor = pendingRoute.GetBaseline();
					ceiling = pendingRoute.GetStep();
				}
				if (pendingZoom != null)
				{
					capacity = pendingZoom.GetOpacity();
				}
				if (pendingList != null)
				{
					markers = null;
					markers = pendingList.GetSegments();
					isScaled = pendingList.IsOpen();
					isAnimated = pendingList.IsClosed();
					isRotated = pendingList.IsSmooth();
					isMirrored = pendingList.IsSnap();
					columns = pendingList.GetLineWidth();
				}
				if (pendingPilot != null)
				{
					firstRoute = null;
					firstRoute = pendingPilot.GetStartColor();
					secondRoute = null;
					secondRoute = pendingPilot.GetEndColor();
				}
				if (pendingSeries != null)
				{
					paths = null;
					paths = pendingSeries.GetKeyframes();
				}
			}
			finally
			{
				pendingInfo = null;
				pendingStatus = null;
				pendingDisplay = null;
				pendingTrack = null;
				pendingRoute = null;
				pendingZoom = null;
				pendingList = null;
				pendingSeries = null;
				pendingPilot = null;
			}
		}
	}

	/// <summary>
	/// Applies pendingSettings and pendingFlags, which CommitPending leaves alone. Both are cleared
	/// afterwards even on failure, and exceptions are not caught here.
	/// </summary>
	internal void CommitSettings()
	{
		lock (syncRoot)
		{
			try
			{
				if (pendingSettings != null)
				{
					units = pendingSettings.GetMode();
					baseValue = pendingSettings.GetMinValue();
					stepCount = pendingSettings.GetStrength();
					stepSize = pendingSettings.GetMaxValue();
					ratio = pendingSettings.GetScale();
					projection = pendingSettings.GetShape();
					extent = pendingSettings.GetOffset();
				}
				if (pendingFlags != null)
				{
					hasCapture = pendingFlags.IsActive();
					isSelected = pendingFlags.IsReversed();
					isBusy = pendingFlags.IsLooping();
					isRecording = pendingFlags.IsPaused();
				}
			}
			finally
			{
				pendingFlags = null;
				pendingSettings = null;
			}
		}
	}

	/// <summary>
	/// Example: baseValue 5500 with stepCount 27 is in the standard range and 27 + 1 = 28, so this
	/// returns true.
	/// </summary>
	internal bool IsVariantTwentyEight()
	{
		return IsStandardRange() && stepCount + 1 == 28;
	}

	internal bool IsVariantThirteen()
	{
		return IsStandardRange() && stepCount + 1 == 13;
	}

	/// <summary>
	/// True for 5160 &lt;= baseValue &lt; 5955; at 5955 or above, IsExtendedRange applies instead.
	/// </summary>
	internal bool IsStandardRange()
	{
		return !IsExtendedRange() && baseValue >= 5160.0;
	}

	internal bool IsExtendedRange()
	{
		return baseValue >= 5955.0;
	}

	/// <summary>
	/// Each track accessor returns a default instead of throwing when tracks is null or the index
	/// is past its end.
	/// </summary>
	internal double GetTrackValue(ushort index)
	{
		if (tracks == null || index >= tracks.Count)
		{
			return 0.0;
		}
		return tracks[index].GetScale();
	}

	internal float GetTrackLevel(ushort index, ushort levelIndex)
	{
		if (tracks == null || index >= tracks.Count)
		{
			return -140f;
		}
		// Only the track index is checked; levelIndex must lie within that track's levels array.
		return tracks[index].GetLevels()[levelIndex];
	}

	internal bool IsTrackOn(ushort index)
	{
		if (tracks == null || index >= tracks.Count)
		{
			return false;
		}
		return tracks[index].GetIsLocked();
	}

	internal bool IsTrackEnabled(ushort index)
	{
		if (tracks == null || index >= tracks.Count)
		{
			return false;
		}
		return tracks[index].GetIsActive();
	}

	internal bool IsTrackFlagged(ushort index)
	{
		if (tracks == null || index >= tracks.Count)
		{
			return false;
		}
		return tracks[index].GetIsLinked();
	}

	internal bool AnyTrackEnabled()
	{
		if (tracks != null)
		{
			return tracks.Any((TrackSettings track) => track.GetIsActive());
		}
		return false;
	}

	internal bool IsTrackLocked(ushort index)
	{
		if (tracks == null || index >= tracks.Count)
		{
			return false;
		}
		return tracks[index].GetIsMuted();
	}

	internal ushort GetTrackCode(ushort index)
	{
		if (tracks == null || index >= tracks.Count)
		{
			return 0;
		}
		return tracks[index].GetLinkedIndex();
	}

	internal double GetTrackWeight(ushort index)
	{
		if (tracks == null || index >= tracks.Count)
		{
			return 0.0;
		}
		return tracks[index].GetOffset();
	}

	/// <summary>
	/// Names are returned only when hasNames was committed as true; otherwise the result is empty.
	/// </summary>
	internal string GetTrackName(ushort index)
	{
		if (tracks == null || index >= tracks.Count || !hasNames)
		{
			return string.Empty;
		}
		return tracks[index].GetLabel();
	}

	/// <summary>
	/// Requires tracks to be non-null, since it is read without a check. Values come out in track
	/// order, skipping inactive tracks.
	/// </summary>
	internal double[] GetEnabledTrackValues()
	{
		List<double> list = new List<double>();
		for (int i = 0; i < tracks.Count; i++)
		{
			TrackSettings track = tracks[i];
			if (track.GetIsActive())
			{
				list.Add(track.GetScale());
			}
		}
		return list.ToArray();
	}

	internal ushort GetMarkerCount()
	{
		return (ushort)((markers != null) ? markers.Count : 0);
	}

	internal bool HasLabeledMarkers()
	{
		if (markers != null)
		{
			return markers.Any((MarkerData marker) => marker.GetReadings().Count > 0);
		}
		return false;
	}

	/// <summary>
	/// Returns the profile's power integrated over a window centred on the reading's primary value
	/// and as wide as its secondary value. For example, primary 100 and secondary 20 give 90 to
	/// 110. The marker index only decides whether -140 is returned instead.
	/// </summary>
	internal float GetMarkerLevel(ushort index, SignalProfile profile, Reading reading)
	{
		if (markers == null || index >= markers.Count)
		{
			return -140f;
		}
		double num = reading.GetPrimaryValue() - reading.GetSecondaryValue() / 2.0;
		double num2 = reading.GetPrimaryValue() + reading.GetSecondaryValue() / 2.0;
		return (float)profile.IntegratePower(num, num2);
	}

	/// <summary>
	/// True when either route holds at least one point.
	/// </summary>
	internal bool HasRoutes()
	{
		if (firstRoute != null && firstRoute.GetCount() > 0)
		{
			return true;
		}
		if (secondRoute != null && secondRoute.GetCount() > 0)
		{
			return true;
		}
		return false;
	}

	internal ushort GetPathCount()
	{
		return (ushort)((paths != null) ? paths.Count : 0);
	}

	internal double GetPathValue(ushort index)
	{
		if (paths == null || index >= paths.Count)
		{
			return 0.0;
		}
		return paths[index].GetScale();
	}

	internal string GetPathName(ushort index)
	{
		if (paths == null || index >= paths.Count || !hasNames)
		{
			return string.Empty;
		}
		return paths[index].GetLabel();
	}

	/// <summary>
	/// Formats the counters in the order replace, update, lookup, miss, then zeroes all four under
	/// the same lock. Each report therefore covers only the time since the previous one.
	/// </summary>
	internal string TakeCounterReport()
	{
		string result = string.Empty;
		lock (syncRoot)
		{
			result = string.Format(ObfuscatedStringCache.GetString(667321976), counters.replaceCount, ObfuscatedStringCache.GetString(667396561)) + string.Format(ObfuscatedStringCache.GetString(667321976), counters.updateCount, ObfuscatedStringCache.GetString(667396561)) + string.Format(ObfuscatedStringCache.GetString(667321976), counters.lookupCount, ObfuscatedStringCache.GetString(667396561)) + string.Format(ObfuscatedStringCache.GetString(667321997), counters.missCount);
			counters = default(Counters);
		}
		return result;
	}
}
