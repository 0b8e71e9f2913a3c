/*
 * Runs a background loop that drains a shared input queue, stores each incoming trace record in
 * its own spectrum series and forwards every item to an output queue along with status and error
 * text. In live mode it re-renders after each new trace, or after 200 ms without one. Rendering
 * takes one of three paths chosen by the options object: a per-channel wifi view, a summary built
 * from recent records, or a set of five traces with optional decimation, markers and a spectrogram
 * bitmap. Results go back into the options object through frv, frw or frx. Other threads can
 * pause, reset or re-render the shared series, which is guarded by a Monitor lock. The cached
 * canvas has its own lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;

internal sealed class AnalysisWorker
{
	/// <summary>
	/// Source for Run: strings, TraceData records, Event objects or any other item. Each dequeued
	/// item is forwarded to outputQueue after it is handled.
	/// </summary>
	private ConcurrentQueue<object> inputQueue;

	/// <summary>
	/// Created here and never replaced. It carries forwarded input items plus status and exception
	/// text, and consumers get it through GetOutputQueue.
	/// </summary>
	private ConcurrentQueue<object> outputQueue;

	/// <summary>
	/// Replaced on each Start so that a token cancelled by an earlier Stop cannot end the new
	/// thread.
	/// </summary>
	private CancellationTokenSource cancellation;

	/// <summary>
	/// Volatile so the worker thread sees changes from Pause and Resume. Run checks it only at the
	/// top of each loop pass.
	/// </summary>
	private volatile bool paused;

	private Thread workerThread;

	/// <summary>
	/// Series passed in by the caller and locked with Monitor by the snapshot methods and the
	/// summary path. It is a different object from the series Run builds for itself.
	/// </summary>
	private SpectrumSeries series;

	/// <summary>
	/// Buffer of not-yet-stored samples. TakeFromBuffer locks it with Monitor before reading it.
	/// </summary>
	private SampleQueue sampleQueue;

	private AnalyzerOptions options;

	/// <summary>
	/// Last stored canvas. It is only ever handed out as a clone, and it is read and written under
	/// canvasLock.
	/// </summary>
	private Bitmap cachedBitmap;

	private readonly object canvasLock = new object();

	/// <summary>
	/// Set by SetPendingReset. It takes effect only when Run next dequeues an item, and ResetSeries
	/// clears it.
	/// </summary>
	private volatile bool pendingReset;

	/// <summary>
	/// When false, Run still stores and forwards traces but skips every render.
	/// </summary>
	private volatile bool enabled = true;

	/// <summary>
	/// Capacity of the series Run creates, and the cap on the wifi window (frames times ten). For
	/// example, 15 frames gives 150, which is cut to 100.
	/// </summary>
	public static ushort MaxFrameCount = 100;

	/// <summary>
	/// The options object and the output queue are created here, so each worker owns its own. The
	/// input queue, sample buffer and series are shared with the caller.
	/// </summary>
	public AnalysisWorker(ConcurrentQueue<object> input, SampleQueue samples, SpectrumSeries spectrum)
	{
		inputQueue = input;
		outputQueue = new ConcurrentQueue<object>();
		cancellation = new CancellationTokenSource();
		options = new AnalyzerOptions();
		sampleQueue = samples;
		series = spectrum;
	}

	/// <summary>
	/// Holds the sampleQueue lock across the count check and the take, so another holder of that
	/// lock cannot empty the buffer in between. Returns null when the buffer reports no entries or
	/// when any call throws.
	/// </summary>
	internal SampleQueue TakeFromBuffer()
	{
		SampleQueue result = null;
		try
		{
			Monitor.Enter(sampleQueue);
			if (sampleQueue != null && sampleQueue.gti() > 0)
			{
				result = sampleQueue.gtm();
			}
			return result;
		}
		catch
		{
			result = null;
			return result;
		}
		finally
		{
			Monitor.Exit(sampleQueue);
		}
	}

	public AnalyzerOptions GetOptions()
	{
		return options;
	}

	public bool GetEnabled()
	{
		return enabled;
	}

	public void SetEnabled(bool value)
	{
		enabled = value;
	}

	/// <summary>
	/// Returns a clone of the cached canvas. A new blank bitmap is built when nothing is cached or
	/// when the width differs and keepSize is false. A change in height alone reuses the old
	/// canvas. Any failure while building leaves the cache null, and the result is then null.
	/// </summary>
	private Bitmap GetCanvas(int width, int height, bool keepSize)
	{
		lock (canvasLock)
		{
			try
			{
				if (cachedBitmap == null || (!keepSize && width != cachedBitmap.Width))
				{
					cachedBitmap?.Dispose();
					cachedBitmap = new Bitmap(width, height);
				}
			}
			catch
			{
				cachedBitmap = null;
			}
			// Cloning lets the caller draw on and dispose of its copy without touching the cache.
			return (Bitmap)cachedBitmap?.Clone();
		}
	}

	/// <summary>
	/// Replaces the cache with a clone, so the caller keeps ownership of the bitmap it passed. On
	/// failure the cache ends up null, and the next GetCanvas builds a fresh one.
	/// </summary>
	private void StoreCanvas(Bitmap bitmap)
	{
		lock (canvasLock)
		{
			try
			{
				cachedBitmap?.Dispose();
				cachedBitmap = null;
				cachedBitmap = (Bitmap)bitmap.Clone();
			}
			catch
			{
				cachedBitmap = null;
			}
		}
	}

	public ConcurrentQueue<object> GetOutputQueue()
	{
		return outputQueue;
	}

	/// <summary>
	/// Passes the event to the options object. An exception becomes a queued message and a false
	/// result, which Run does not check.
	/// </summary>
	private bool ApplyEvent(Event evt)
	{
		bool result = true;
		try
		{
			options.fry(evt);
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.nlv(429729949) + ex.ToString());
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Picks the render path. The wifi view renders even without new data. The fqm branch renders
	/// only on new data, drawing traces when fqq is set and otherwise a summary of the shared
	/// series under its lock. Every other case draws traces with newData passed through. Returns
	/// true only when a render produced output.
	/// </summary>
	private bool Refresh(SpectrumSeries spectrum, bool newData)
	{
		bool result = false;
		if (options.fqk() && options.frn() == Units.OperatingMode.MODE_WIFI_ANALYZER)
		{
			result = RenderWifi(spectrum, 0);
		}
		else if (options.fqm())
		{
			if (newData)
			{
				if (options.fqq())
				{
					result = RenderTraces(spectrum, true, 0, false);
				}
				else
				{
					try
					{
						Monitor.Enter(series);
						result = RenderSummary(series, 0);
					}
					finally
					{
						Monitor.Exit(series);
					}
				}
			}
		}
		else
		{
			result = RenderTraces(spectrum, newData, 0, false);
		}
		return result;
	}

	/// <summary>
	/// Clearing the flag here means any reset request made before this point is satisfied,
	/// whichever path triggered the reset.
	/// </summary>
	private void ResetSeries(SpectrumSeries spectrum)
	{
		spectrum.ResetStorage();
		pendingReset = false;
	}

	/// <summary>
	/// Drops the cached canvas at once so the next draw starts from a blank canvas. The series
	/// itself is reset later, on the worker thread, when Run dequeues its next item.
	/// </summary>
	public void SetPendingReset(bool value)
	{
		lock (canvasLock)
		{
			cachedBitmap?.Dispose();
			cachedBitmap = null;
		}
		pendingReset = value;
	}

	/// <summary>
	/// Re-renders the shared series on the caller's thread with newData false and fullHistory true.
	/// When fqq is on this draws the history bitmap ending at index, and with hold shown the hold
	/// trace is a max over records 0..index.
	/// </summary>
	public void RenderSnapshot(ushort index)
	{
		try
		{
			Monitor.Enter(series);
			RenderTraces(series, false, index, true);
		}
		finally
		{
			Monitor.Exit(series);
		}
	}

	/// <summary>
	/// Builds a summary ending at index from the shared series while holding its lock. In live mode
	/// RenderSummary replaces index with the newest record.
	/// </summary>
	public void BuildSummary(ushort index)
	{
		try
		{
			Monitor.Enter(series);
			RenderSummary(series, index);
		}
		finally
		{
			Monitor.Exit(series);
		}
	}

	/// <summary>
	/// Runs the wifi render for index against the shared series under the same lock as the other
	/// snapshot methods.
	/// </summary>
	public void BuildReport(ushort index)
	{
		try
		{
			Monitor.Enter(series);
			RenderWifi(series, index);
		}
		finally
		{
			Monitor.Exit(series);
		}
	}

	/// <summary>
	/// In fqq mode this produces an image from the cached canvas through DrawBitmap's blank branch,
	/// adding marker frequencies only when fso is on. Otherwise the bitmap passed to frv is null.
	/// Only the bitmap argument of frv is filled, and a false frp result is reported with the fro
	/// text.
	/// </summary>
	public bool CaptureImage()
	{
		bool result = true;
		try
		{
			Bitmap bitmap = null;
			if (options.fqq())
			{
				double[] array = null;
				if (options.fso())
				{
					array = options.fqf();
				}
				bitmap = DrawBitmap(null, array, false, false, true);
			}
			options.frv(null, null, bitmap, null, null);
			if (!options.frp())
			{
				outputQueue.Enqueue(StringTable.nlv(429729975) + options.fro());
			}
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.nlv(429729996) + ex.ToString());
			result = false;
		}
		return result;
	}

	/// <summary>
	/// The 50 ms sleep gives Run time to reach its wait loop. Nothing confirms that it has, and a
	/// render already under way can run past that time.
	/// </summary>
	public void Pause()
	{
		if (!paused)
		{
			paused = true;
			Thread.Sleep(50);
		}
	}

	public void Resume()
	{
		paused = false;
	}

	/// <summary>
	/// Starts a thread only when none is alive, so calling it twice does nothing. The thread is a
	/// background thread, so it does not keep the process running on exit.
	/// </summary>
	public void Start()
	{
		if (workerThread == null || !workerThread.IsAlive)
		{
			cancellation = new CancellationTokenSource();
			CancellationToken token = cancellation.Token;
			workerThread = new Thread(() => Run(token))
			{
				IsBackground = true
			};
			workerThread.Start();
		}
	}

	/// <summary>
	/// Cancels first and waits up to 5000 ms for Run to see the token. If the thread is still
	/// running after that, a message is queued and Abort is called.
	/// </summary>
	public void Stop()
	{
		if (workerThread != null && workerThread.IsAlive)
		{
			cancellation.Cancel();
			if (!workerThread.Join(5000))
			{
				outputQueue.Enqueue(StringTable.nlv(429730031));
				workerThread.Abort();
			}
		}
	}

	/// <summary>
	/// Builds five traces for display from the newest record, or from buffered samples in live
	/// mode, then adds markers and an optional spectrogram bitmap and publishes them with frv.
	/// Returns false when there is no data or an exception occurs.
	/// </summary>
	private bool RenderTraces(SpectrumSeries spectrum, bool newData, ushort index, bool fullHistory)
	{
		// Live mode merges buffered samples over the newest stored record. Otherwise the record at
		// index is drawn, because count becomes index + 1.
		bool live = options.frd() == Units.sn.ZALRENIA_UPLOADER_SOURCE_LIVE;
		SampleQueue samples = null;
		if (live)
		{
			samples = TakeFromBuffer();
		}
		ushort count = spectrum.kmb();
		if (!live)
		{
			count = (ushort)(index + 1);
		}
		if (count == 0 && (samples == null || samples.gti() == 0))
		{
			return false;
		}
		bool result;
		try
		{
			TraceData last = null;
			ushort lastIndex = 0;
			if (count > 0)
			{
				lastIndex = (ushort)(count - 1);
				last = spectrum.GetRecord(lastIndex);
			}
			if (samples == null && last == null)
			{
				return false;
			}
			// Slot k holds DetectorMode k: 0 realtime, 1 average, 2 max, 3 min, 4 hold. This order
			// matches the visible array, the modes passed to Decimate and the cast in
			// SelectSeries.
			DataSeries[] traces = new DataSeries[5];
			bool spectrogram = options.fqq();
			bool holdSpectrogram = options.fqr();
			// In fqq mode either realtime (fqr off) or hold (fqr on) is forced on, so the trace
			// that feeds the spectrogram always exists.
			bool showRealtime = options.fre()[0] || (spectrogram && !holdSpectrogram);
			bool showMin = options.fre()[3];
			bool showMax = options.fre()[2];
			bool showHold = options.fre()[4] || (spectrogram && holdSpectrogram);
			bool showAverage = options.fre()[1];
			TraceData maxRange = null;
			// The hold source is prepared only when there is no new data. Live mode updates the
			// peak record from the buffer, and other modes take the max over records 0..lastIndex.
			// A non-live call with newData true therefore leaves maxRange null and draws no hold
			// points.
			if (!newData && showHold)
			{
				if (live)
				{
					spectrum.UpdatePeak(null, samples, false);
				}
				else
				{
					maxRange = spectrum.MaxRange(0u, lastIndex);
				}
			}
			bool[] visible = new bool[5] { showRealtime, showAverage, showMax, showMin, showHold };
			for (int i = 0; i < 5; i++)
			{
				if (visible[i])
				{
					traces[i] = new DataSeries();
				}
			}
			DataSeries[] reduced = new DataSeries[5];
			DataSeries[] selected = new DataSeries[5];
			bool decimate = false;
			int step = 1;
			int[] toggles = new int[5];
			double[] maxima = new double[5];
			double[] minima = new double[5];
			double offset = 0.0;
			if (last != null || samples != null)
			{
				ushort points = ((last != null) ? last.hep() : samples.hep());
				// Above 1500 points each visible trace also gets a reduced copy, using step =
				// points / 1200 with integer division. For example, 3000 points gives step 2, and
				// 1501 gives step 1.
				decimate = points > 1500;
				if (decimate)
				{
					step = points / 1200;
					for (int j = 0; j < 5; j++)
					{
						if (visible[j])
						{
							reduced[j] = new DataSeries();
							// The -140 and 50 starting values are limits that any real value will
							// replace during min and max tracking.
							maxima[j] = -140.0;
							minima[j] = 50.0;
						}
					}
				}
			}
			ushort pointCount = 0;
			pointCount = ((last == null) ? samples.gti() : last.hep());
			uint frames = options.frf();
			for (ushort point = 0; point < pointCount; point = (ushort)(point + 1))
			{
				double frequency = 0.0;
				// Points are evenly spaced: frequency = start + spacing × index. For example,
				// start 100, spacing 0.5 and point 4 give 102.
				frequency = ((last == null) ? (samples.dta() + samples.dtc() * point) : (last.dta() + last.dtc() * point));
				double amplitude = 0.0;
				bool fromSamples = false;
				// Buffered samples replace the stored record for the points they cover. Points
				// beyond the buffer length fall back to the last record.
				if (samples != null && point < samples.gti())
				{
					fromSamples = true;
					amplitude = samples.dtx(point, null, false);
				}
				else if (last != null)
				{
					amplitude = last.dtx(point, null, false);
				}
				if (showRealtime)
				{
					double realtimeValue = Units.hfl(Units.DisplayMode.ZALRENIA_UPLOADER_MODE_DEFAULT, amplitude + offset, options.frh());
					traces[0].__n44dde708b831da9510ca118e(frequency, realtimeValue, -140.0);
					if (decimate)
					{
						Decimate(point, step, realtimeValue, frequency, toggles, Units.DetectorMode.ZALRENIA_UPLOADER_TRACE_DEFAULT, reduced, maxima, minima);
					}
				}
				double maxValue = amplitude;
				double minValue = amplitude;
				int samplesUsed = 1;
				double sum = amplitude;
				// History is used only when there are records other than the current value. When
				// the value comes from the last record, the window stops at lastIndex - 1 so that
				// record is not counted twice.
				if ((fromSamples && spectrum.kmb() > 0) || (!fromSamples && spectrum.kmb() > 1 && lastIndex > 0))
				{
					if (showMin || showMax || showAverage)
					{
						ushort upper = 0;
						upper = ((!fromSamples) ? ((ushort)(lastIndex - 1)) : lastIndex);
						// The window holds frames values counting the current one. For example,
						// frames 10 and upper 20 give lower 12, so records 12..20 plus the current
						// value make 10. Values of 0 or 1 push lower above upper, and those, like
						// negative lower values, fall back to the whole history from record 0.
						int lower = upper + 2 - (int)frames;
						if (lower < 0 || lower > upper)
						{
							lower = 0;
						}
						for (ushort frame = (ushort)lower; frame <= upper; frame = (ushort)(frame + 1))
						{
							TraceData record = spectrum.GetRecord(frame);
							if (record != null)
							{
								double level = record.dtx(point, null, false);
								samplesUsed++;
								sum += level;
								if (minValue > level)
								{
									minValue = level;
								}
								if (maxValue < level)
								{
									maxValue = level;
								}
							}
						}
					}
				}
				if (showAverage)
				{
					// The average covers the current value plus every record read in the window.
					// Dividing only when more than one value was used leaves a lone value
					// unchanged.
					if (samplesUsed > 1)
					{
						sum /= samplesUsed;
					}
					double averageValue = Units.hfl(Units.DisplayMode.ZALRENIA_UPLOADER_MODE_DEFAULT, sum + offset, options.frh());
					traces[1].__n44dde708b831da9510ca118e(frequency, averageValue, -140.0);
					if (decimate)
					{
						Decimate(point, step, averageValue, frequency, toggles, Units.DetectorMode.ZALRENIA_UPLOADER_TRACE_B, reduced, maxima, minima);
					}
				}
				if (showMin)
				{
					double minimumValue = Units.hfl(Units.DisplayMode.ZALRENIA_UPLOADER_MODE_DEFAULT, minValue + offset, options.frh());
					traces[3].__n44dde708b831da9510ca118e(frequency, minimumValue, -140.0);
					if (decimate)
					{
						Decimate(point, step, minimumValue, frequency, toggles, Units.DetectorMode.ZALRENIA_UPLOADER_TRACE_D, reduced, maxima, minima);
					}
				}
				if (showMax)
				{
					double maximumValue = Units.hfl(Units.DisplayMode.ZALRENIA_UPLOADER_MODE_DEFAULT, maxValue + offset, options.frh());
					traces[2].__n44dde708b831da9510ca118e(frequency, maximumValue, -140.0);
					if (decimate)
					{
						Decimate(point, step, maximumValue, frequency, toggles, Units.DetectorMode.ZALRENIA_UPLOADER_TRACE_C, reduced, maxima, minima);
					}
				}
				// Points after this need a hold record. Live mode reads the series' peak record,
				// and other modes use maxRange.
				if (!showHold)
				{
					continue;
				}
				TraceData peak;
				if (!live)
				{
					peak = maxRange;
				}
				else
				{
					peak = spectrum?.GetPeakRecord();
				}
				if (peak != null)
				{
					double holdValue = peak.dtx(point, null, false) + offset;
					holdValue = Units.hfl(Units.DisplayMode.ZALRENIA_UPLOADER_MODE_DEFAULT, holdValue, options.frh());
					traces[4].__n44dde708b831da9510ca118e(frequency, holdValue, -140.0);
					if (decimate)
					{
						Decimate(point, step, holdValue, frequency, toggles, Units.DetectorMode.ZALRENIA_UPLOADER_TRACE_DUT, reduced, maxima, minima);
					}
				}
			}
			// Each visible slot uses its decimated series when that series has any points, and the
			// full one otherwise.
			for (int k = 0; k < 5; k++)
			{
				if (visible[k])
				{
					SelectSeries((Units.DetectorMode)k, reduced, selected, traces);
				}
			}
			// Markers and the marker and current series are taken from the full-resolution traces,
			// not the decimated ones.
			bool markers = options.fso();
			SeriesReport report = null;
			if (markers)
			{
				report = BuildMarkers(traces);
			}
			DataSeries marker = null;
			if (options.fqd())
			{
				marker = GetMarkerSeries(traces);
			}
			DataSeries currTrace = GetCurrentSeries(traces);
			Bitmap bmp = null;
			// The spectrogram is drawn only when the series holds at least one record. Snapshot
			// calls draw the whole history, and live calls add one line.
			if (options.fqq() && spectrum.kmb() > 0)
			{
				if (fullHistory)
				{
					double[] markerFrequencies = null;
					if (markers)
					{
						markerFrequencies = report.hts();
					}
					bmp = DrawHistory(spectrum, markerFrequencies, index);
				}
				else
				{
					// Even without new data the bitmap is redrawn when markers are on and the
					// report flags marker 0 or fqp is set.
					bool markersChanged = markers && (report.htn(0) || options.fqp());
					if (newData || markersChanged)
					{
						// Uses the same slot that fqr forced on above. Because selected may be
						// decimated, the canvas width follows the decimated point count.
						DataSeries trace = (options.fqr() ? selected[4] : selected[0]);
						double[] markerFrequencies = null;
						if (markers)
						{
							markerFrequencies = report.hts();
						}
						bmp = DrawBitmap(trace, markerFrequencies, newData, markersChanged, false);
					}
				}
			}
			options.frv(selected, report, bmp, marker, currTrace);
			if (!options.frp())
			{
				outputQueue.Enqueue(StringTable.nlv(429729975) + options.fro());
			}
			return true;
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.nlv(429729884) + ex.ToString());
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Builds per-channel level series and labels, plus separate series for the 2.4, 5 and 6 GHz
	/// bands, and publishes them with frw. More than 59 points is rejected as not channel data.
	/// </summary>
	private bool RenderWifi(SpectrumSeries spectrum, ushort index)
	{
		bool live = options.frd() == Units.sn.ZALRENIA_UPLOADER_SOURCE_LIVE;
		SampleQueue samples = null;
		if (live)
		{
			samples = TakeFromBuffer();
		}
		ushort count = spectrum.kmb();
		if (!live)
		{
			count = (ushort)(index + 1);
		}
		if (count == 0 && (samples == null || samples.gti() == 0))
		{
			return false;
		}
		bool result = true;
		try
		{
			TraceData last = null;
			ushort lastIndex = 0;
			if (count > 0)
			{
				lastIndex = (ushort)(count - 1);
				last = spectrum.GetRecord(lastIndex);
			}
			double offset = 0.0;
			int pointCount = 0;
			pointCount = ((last == null) ? samples.gti() : last.hep());
			if (pointCount > 59)
			{
				return false;
			}
			uint frames = options.frf();
			// The window here is ten times frf, capped at MaxFrameCount. For example, frf 4 gives
			// 40 records.
			frames *= 10;
			if (frames > MaxFrameCount)
			{
				frames = MaxFrameCount;
			}
			ushort index24 = 0;
			ushort index5 = 0;
			ushort index6 = 0;
			// ile runs once before the loop. Inside it, each qualifying channel calls ild with its
			// peak, and imc reads the band level right after that call.
			Measurements.ile();
			List<string> channelLabels = new List<string>();
			List<string> labels24 = new List<string>();
			List<string> labels5 = new List<string>();
			List<string> labels6 = new List<string>();
			DataSeries channelSeries = new DataSeries();
			DataSeries band24Series = new DataSeries();
			DataSeries band5Series = new DataSeries();
			DataSeries band6Series = new DataSeries();
			// A logarithmic axis gets a tiny positive floor in place of -140.
			double floor = -140.0;
			if (options.frh() == Units.DisplayMode.ZALRENIA_UPLOADER_CHART_AXIS_LOGARITHMIC)
			{
				floor = 1E-15;
			}
			for (ushort channel = 0; channel < pointCount; channel = (ushort)(channel + 1))
			{
				double amplitude = 0.0;
				bool fromSamples = false;
				if (samples != null && channel < samples.gti())
				{
					fromSamples = true;
					amplitude = samples.dtx(channel, null, false);
				}
				else if (last != null)
				{
					amplitude = last.dtx(channel, null, false);
				}
				// Only the maximum over the same window rule as RenderTraces is kept. No average
				// or minimum is computed here.
				double peak = amplitude;
				if ((fromSamples && spectrum.kmb() > 0) || (!fromSamples && spectrum.kmb() > 1 && lastIndex > 0))
				{
					ushort upper = 0;
					upper = ((!fromSamples) ? ((ushort)(lastIndex - 1)) : lastIndex);
					int lower = upper + 2 - (int)frames;
					if (lower < 0 || lower > upper)
					{
						lower = 0;
					}
					for (ushort frame = (ushort)lower; frame <= upper; frame = (ushort)(frame + 1))
					{
						TraceData record = spectrum.GetRecord(frame);
						if (record != null)
						{
							double level = record.dtx(channel, null, false);
							if (peak < level)
							{
								peak = level;
							}
						}
					}
				}
				double frequency = 0.0;
				// The channel frequency table comes from the first flag set among fsi, fsg and
				// fsf, and otherwise from ilh. The fsf table returns a bare number rather than an
				// entry.
				if (options.fsi())
				{
					frequency = Measurements.ilr(channel).hud;
				}
				else if (options.fsg())
				{
					frequency = Measurements.ili(channel).hud;
				}
				else if (options.fsf())
				{
					frequency = Measurements.ilk(channel);
				}
				else
				{
					frequency = Measurements.ilh(channel).hud;
				}
				double value = Units.hfl(Units.DisplayMode.ZALRENIA_UPLOADER_MODE_DEFAULT, peak + offset, options.frh());
				// Every channel gets a point here, before the label rules below. Channels 28 and
				// above outside fsi mode are plotted but not labelled.
				channelSeries.__n44dde708b831da9510ca118e(frequency, value, floor);
				bool showChannels = options.fql()[0];
				bool show24 = options.fql()[1];
				bool show5 = options.fql()[2];
				bool show6 = options.fql()[3];
				if (options.fsi())
				{
					if (channel >= 59)
					{
						continue;
					}
					if (showChannels)
					{
						channelLabels.Add(StringTable.nlv(429729919) + Measurements.ilr(channel).hue + StringTable.nlv(429729908) + Measurements.ilr(channel).hud.ToString(StringTable.nlv(429751753)) + StringTable.nlv(429729901));
					}
					// Band indices advance only when a band point is added, so each band numbers
					// its entries separately from the channel index.
					Measurements.ild(peak);
					if (show24 && Measurements.ily(channel))
					{
						double bandFrequency = Measurements.ils(index24).hud;
						double bandLevel = Measurements.imc(Measurements.wh.AP_WIFI_BAND_24G);
						band24Series.__n44dde708b831da9510ca118e(bandFrequency, Units.hfl(Units.DisplayMode.ZALRENIA_UPLOADER_MODE_DEFAULT, bandLevel + offset, options.frh()), floor);
						labels24.Add(StringTable.nlv(429729919) + Measurements.ils(index24).hue + StringTable.nlv(429729908) + bandFrequency.ToString(StringTable.nlv(429751753)) + StringTable.nlv(429729901));
						index24++;
					}
					if (show5 && Measurements.ilz(channel))
					{
						double bandFrequency = Measurements.ilt(index5).hud;
						double bandLevel = Measurements.imc(Measurements.wh.AP_WIFI_BAND_5G);
						band5Series.__n44dde708b831da9510ca118e(bandFrequency, Units.hfl(Units.DisplayMode.ZALRENIA_UPLOADER_MODE_DEFAULT, bandLevel + offset, options.frh()), floor);
						labels5.Add(StringTable.nlv(429729919) + Measurements.ilt(index5).hue + StringTable.nlv(429729908) + bandFrequency.ToString(StringTable.nlv(429751753)) + StringTable.nlv(429729901));
						index5++;
					}
					if (show6 && Measurements.ima(channel))
					{
						double bandFrequency = Measurements.ilu(index6).hud;
						double bandLevel = Measurements.imc(Measurements.wh.AP_WIFI_BAND_6G);
						band6Series.__n44dde708b831da9510ca118e(bandFrequency, Units.hfl(Units.DisplayMode.ZALRENIA_UPLOADER_MODE_DEFAULT, bandLevel + offset, options.frh()), floor);
						labels6.Add(StringTable.nlv(429729919) + Measurements.ilu(index6).hue + StringTable.nlv(429729908) + bandFrequency.ToString(StringTable.nlv(429751753)) + StringTable.nlv(429729901));
						index6++;
					}
					continue;
				}
				if (channel >= 28)
				{
					continue;
				}
				if (options.fsg())
				{
					channelLabels.Add(StringTable.nlv(429729919) + Measurements.ili(channel).hue + StringTable.nlv(429729908) + frequency.ToString(StringTable.nlv(429751753)) + StringTable.nlv(429729901));
				}
				else if (options.fsf())
				{
					if (showChannels)
					{
						channelLabels.Add(StringTable.nlv(429729919) + Measurements.ilj(channel).hue + StringTable.nlv(429729908) + Measurements.ilj(channel).hud.ToString(StringTable.nlv(429751753)) + StringTable.nlv(429729901));
					}
					// In fsf mode only channels passing imb feed ild and the band series. Labels
					// for all channels under 28 still depend only on showChannels.
					if (Measurements.imb(channel))
					{
						Measurements.ild(peak);
						if (show24 && Measurements.ilv(channel))
						{
							double bandFrequency = Measurements.ilm(index24);
							double bandLevel = Measurements.imc(Measurements.wh.AP_WIFI_BAND_24G);
							band24Series.__n44dde708b831da9510ca118e(bandFrequency, Units.hfl(Units.DisplayMode.ZALRENIA_UPLOADER_MODE_DEFAULT, bandLevel + offset, options.frh()), floor);
							labels24.Add(StringTable.nlv(429729919) + Measurements.ill(index24).hue + StringTable.nlv(429729908) + Measurements.ill(index24).hud.ToString(StringTable.nlv(429751753)) + StringTable.nlv(429729901));
							index24++;
						}
						if (show5 && Measurements.ilw(channel))
						{
							double bandFrequency = Measurements.ilo(index5);
							double bandLevel = Measurements.imc(Measurements.wh.AP_WIFI_BAND_5G);
							band5Series.__n44dde708b831da9510ca118e(bandFrequency, Units.hfl(Units.DisplayMode.ZALRENIA_UPLOADER_MODE_DEFAULT, bandLevel + offset, options.frh()), floor);
							labels5.Add(StringTable.nlv(429729919) + Measurements.iln(index5).hue + StringTable.nlv(429729908) + Measurements.iln(index5).hud.ToString(StringTable.nlv(429751753)) + StringTable.nlv(429729901));
							index5++;
						}
						if (show6 && Measurements.ilx(channel))
						{
							double bandFrequency = Measurements.ilq(index6);
							double bandLevel = Measurements.imc(Measurements.wh.AP_WIFI_BAND_6G);
							band6Series.__n44dde708b831da9510ca118e(bandFrequency, Units.hfl(Units.DisplayMode.ZALRENIA_UPLOADER_MODE_DEFAULT, bandLevel + offset, options.frh()), floor);
							labels6.Add(StringTable.nlv(429729919) + Measurements.ilp(index6).hue + StringTable.nlv(429729908) + Measurements.ilp(index6).hud.ToString(StringTable.nlv(429751753)) + StringTable.nlv(429729901));
							index6++;
						}
					}
				}
				else
				{
					// The default labels number channels from 1.
					channelLabels.Add(StringTable.nlv(429729919) + (channel + 1) + StringTable.nlv(429729908) + frequency.ToString(StringTable.nlv(429751753)) + StringTable.nlv(429729901));
				}
			}
			// The order of the series array matches the order of the label lists passed alongside
			// it.
			DataSeries[] array = new DataSeries[4] { channelSeries, band24Series, band5Series, band6Series };
			DataSeries currTrace = channelSeries;
			options.frw(array, new List<string>[4] { channelLabels, labels24, labels5, labels6 }, currTrace);
			if (!options.frp())
			{
				outputQueue.Enqueue(StringTable.nlv(429729975) + options.fro());
			}
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.nlv(429730715) + ex.ToString());
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Feeds up to frc records, newest first, into a SummaryBuilder and publishes it with frx.
	/// Returns false only when the series is empty.
	/// </summary>
	private bool RenderSummary(SpectrumSeries spectrum, ushort index)
	{
		bool result = true;
		if (spectrum.kmb() == 0)
		{
			return false;
		}
		SummaryBuilder builder = new SummaryBuilder(options.frc());
		builder.lvy(options.frj(), options.fri());
		bool live = options.frd() == Units.sn.ZALRENIA_UPLOADER_SOURCE_LIVE;
		if (live)
		{
			// Live mode always summarises back from the newest stored record.
			index = (ushort)(spectrum.kmb() - 1);
		}
		ushort frames = options.frc();
		ushort available = (ushort)(index + 1);
		// The frame count is clamped to the records that exist. For example, frc 50 with index 9
		// reads records 9 down to 0.
		if (frames > available)
		{
			frames = available;
		}
		for (int i = frames; i > 0; i--)
		{
			TraceData record = spectrum.GetRecord(index);
			if (!live)
			{
				// Non-live summaries call lwa before each record, and live ones do not.
				builder.lwa();
			}
			if (record != null)
			{
				builder.lvz(record, false, options.frm());
			}
			index--;
		}
		builder.lwb();
		options.frx(builder);
		if (!options.frp())
		{
			outputQueue.Enqueue(StringTable.nlv(429729975) + options.fro());
		}
		return result;
	}

	/// <summary>
	/// Handles one input item per pass. Any exception ends the loop after queuing its text, and
	/// Start can then launch a new thread because this one is no longer alive.
	/// </summary>
	private void Run(CancellationToken token)
	{
		try
		{
			SpectrumSeries spectrum = new SpectrumSeries(MaxFrameCount);
			Stopwatch stopwatch = Stopwatch.StartNew();
			long refreshInterval = 200L;
			while (!token.IsCancellationRequested)
			{
				while (paused && !token.IsCancellationRequested)
				{
					// Waiting on the token's handle lets Stop wake a paused worker without a 100
					// ms delay.
					token.WaitHandle.WaitOne(100);
				}
				bool received = false;
				bool refreshed = false;
				if (!token.IsCancellationRequested)
				{
					if (inputQueue.TryDequeue(out var item))
					{
						received = true;
						if (pendingReset)
						{
							// A requested reset is applied before the dequeued item is handled, so
							// a trace arriving now lands in an empty series.
							ResetSeries(spectrum);
						}
						if (item is string text)
						{
							// Text starting with one particular table string also clears the
							// series before the text is forwarded.
							if (text.StartsWith(StringTable.nlv(429730744)))
							{
								ResetSeries(spectrum);
							}
							outputQueue.Enqueue(text);
						}
						else if (item is TraceData trace)
						{
							// Restarting the clock on each trace means a timed refresh runs only
							// after 200 ms with no trace.
							stopwatch.Restart();
							spectrum.AddRecord(trace.duc(), true);
							if (enabled && options.frd() == Units.sn.ZALRENIA_UPLOADER_SOURCE_LIVE)
							{
								Refresh(spectrum, true);
								refreshed = true;
							}
							outputQueue.Enqueue(trace);
						}
						else if (item is Event evt)
						{
							ApplyEvent(evt);
							outputQueue.Enqueue(evt);
							// Any options change clears stored records, so later windows never mix
							// data read under different settings.
							ResetSeries(spectrum);
						}
						else if (item != null)
						{
							outputQueue.Enqueue(item);
						}
					}
					// The timed refresh passes newData false. This redraws hold and marker
					// changes, and in the fqm branch it returns false.
					if (!refreshed && stopwatch.ElapsedMilliseconds > refreshInterval)
					{
						stopwatch.Restart();
						if (enabled && options.frd() == Units.sn.ZALRENIA_UPLOADER_SOURCE_LIVE && Refresh(spectrum, false))
						{
							refreshed = true;
						}
					}
				}
				if (!token.IsCancellationRequested && !received)
				{
					// Sleeps only when nothing was dequeued, so a full queue is drained without
					// delay.
					Thread.Sleep(10);
				}
			}
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.nlv(429730737) + ex.ToString());
		}
	}

	/// <summary>
	/// Falls back to the full series when no decimated copy exists or it is empty.
	/// </summary>
	private void SelectSeries(Units.DetectorMode mode, DataSeries[] reduced, DataSeries[] selected, DataSeries[] full)
	{
		int slot = (int)mode;
		selected[slot] = ((reduced[slot] == null || reduced[slot].Count <= 0) ? full[slot] : reduced[slot]);
	}

	/// <summary>
	/// Passes the array elements by reference so DecimatePoint's changes to toggle, min and max
	/// persist between points.
	/// </summary>
	private void Decimate(ushort point, int step, double value, double frequency, int[] toggles, Units.DetectorMode mode, DataSeries[] reduced, double[] maxima, double[] minima)
	{
		try
		{
			DecimatePoint(point, step, value, frequency, ref toggles[(int)mode], ref reduced[(int)mode], ref maxima[(int)mode], ref minima[(int)mode]);
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.nlv(429730773) + ex.ToString());
		}
	}

	/// <summary>
	/// Tracks the running min and max at every point. At each nonzero multiple of step it emits the
	/// min, then the max at the next multiple, alternating, and resets only the value emitted. With
	/// step 2, point 2 emits the min of points 0..2 and point 4 emits the max of points 0..4.
	/// </summary>
	private void DecimatePoint(ushort point, int step, double value, double frequency, ref int toggle, ref DataSeries target, ref double maximum, ref double minimum)
	{
		try
		{
			if (step <= 0)
			{
				outputQueue.Enqueue(StringTable.nlv(429730569));
				return;
			}
			if (maximum < value)
			{
				maximum = value;
			}
			if (minimum > value)
			{
				minimum = value;
			}
			if (point <= 0 || point % step != 0)
			{
				return;
			}
			// The target stops growing once it holds 65535 points, and a message is queued
			// instead.
			if (target.Count >= 65535)
			{
				outputQueue.Enqueue(StringTable.nlv(429730653));
				return;
			}
			if (toggle == 0)
			{
				target.__n44dde708b831da9510ca118e(frequency, minimum);
				minimum = 50.0;
				toggle++;
			}
			else
			{
				target.__n44dde708b831da9510ca118e(frequency, maximum);
				maximum = -140.0;
				toggle = 0;
			}
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.nlv(429730461) + ex.ToString());
		}
	}

	/// <summary>
	/// Builds a marker report. Marker 0 follows the php() point of the trace selected by fqg, while
	/// markers 1..9 use fixed frequencies from fsl. An exception queues a message and returns
	/// whatever was filled in so far.
	/// </summary>
	private SeriesReport BuildMarkers(DataSeries[] traces)
	{
		SeriesReport report = null;
		try
		{
			if (report == null)
			{
				report = new SeriesReport();
			}
			if (options.fsm(0))
			{
				double frequency = 0.0;
				report.htp(0, true);
				double level = -140.0;
				double selectedLevel = -140.0;
				for (int i = 0; i < 5; i++)
				{
					// Marker 0 takes its frequency from the php() point of the slot fqg selects,
					// but only when that slot has a trace.
					DataSeries trace = traces[i];
					if (trace != null && (int)options.fqg() == i)
					{
						frequency = trace[trace.php()].hud;
						break;
					}
				}
				for (ushort slot = 0; slot < 5; slot = (ushort)(slot + 1))
				{
					DataSeries trace = traces[slot];
					if (options.fre()[slot] && trace != null && trace.Count > 1)
					{
						level = trace.pho(frequency);
						report.htg(0, (Units.DetectorMode)slot, level);
						if ((int)options.fqg() == slot)
						{
							selectedLevel = level;
						}
					}
				}
				// A frequency still at 0 means no selected trace was found, so marker 0 is
				// switched off again.
				if (frequency == 0.0)
				{
					report.htp(0, false);
				}
				report.htr(0, frequency);
				report.htt(selectedLevel, options.frh());
			}
			for (ushort marker = 1; marker < 10; marker = (ushort)(marker + 1))
			{
				if (!options.fsm(marker))
				{
					continue;
				}
				report.htp(marker, true);
				double markerFrequency = options.fsl(marker);
				report.htr(marker, markerFrequency);
				for (ushort slot = 0; slot < 5; slot = (ushort)(slot + 1))
				{
					if (options.fre()[slot])
					{
						DataSeries trace = traces[slot];
						double markerLevel = -140.0;
						// A fixed marker gets a level only from traces with more than one point
						// whose frequency span contains it. The other slots stay unset.
						if (trace != null && trace.Count > 1 && IsInRange(markerFrequency, trace))
						{
							markerLevel = trace.pho(markerFrequency);
							report.htg(marker, (Units.DetectorMode)slot, markerLevel);
						}
					}
				}
			}
			ApplyDeltaMarkers(report);
			if (options.fqc() && !options.fqd())
			{
				FormatMarkers(report);
			}
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.nlv(429730525) + ex.ToString());
		}
		return report;
	}

	/// <summary>
	/// Prefers the trace in the fqg slot when it is visible and has points. Otherwise it returns
	/// the first visible slot in index order, which may be null or empty.
	/// </summary>
	private DataSeries GetMarkerSeries(DataSeries[] traces)
	{
		DataSeries result = null;
		try
		{
			for (int i = 0; i < 5; i++)
			{
				if (options.fre()[i] && (int)options.fqg() == i)
				{
					result = traces[i];
					break;
				}
			}
			if (result != null && result.Count > 0)
			{
				return result;
			}
			for (int j = 0; j < 5; j++)
			{
				if (options.fre()[j])
				{
					result = traces[j];
					break;
				}
			}
		}
		catch (Exception ex)
		{
			result = null;
			outputQueue.Enqueue(StringTable.nlv(429730556) + ex.ToString());
		}
		return result;
	}

	/// <summary>
	/// Prefers the visible trace in the fqi slot. When that fails, it tries visible slots in the
	/// order average, max, realtime, hold, min. If none is visible, it returns the first pick as
	/// found.
	/// </summary>
	private DataSeries GetCurrentSeries(DataSeries[] traces)
	{
		DataSeries result = null;
		try
		{
			for (int i = 0; i < 5; i++)
			{
				if (options.fre()[i] && (int)options.fqi() == i)
				{
					result = traces[i];
					break;
				}
			}
			if (result == null || result.Count <= 0)
			{
				if (options.fre()[1])
				{
					return traces[1];
				}
				if (options.fre()[2])
				{
					return traces[2];
				}
				if (options.fre()[0])
				{
					return traces[0];
				}
				if (options.fre()[4])
				{
					return traces[4];
				}
				if (options.fre()[3])
				{
					return traces[3];
				}
			}
		}
		catch (Exception ex)
		{
			result = null;
			outputQueue.Enqueue(StringTable.nlv(429730333) + ex.ToString());
		}
		return result;
	}

	/// <summary>
	/// Covers markers 0..9. A marker is treated as a delta marker only when fsp, fsm and fsn all
	/// hold for it.
	/// </summary>
	private void ApplyDeltaMarkers(SeriesReport report)
	{
		for (ushort number = 1; number <= 10; number = (ushort)(number + 1))
		{
			ushort marker = (ushort)(number - 1);
			if (options.fsp(marker) && options.fsm(marker) && options.fsn(marker))
			{
				report.htq(marker, true);
				double span = options.fsr(marker);
				if (span != 0.0)
				{
					// The +1 and -1 cancel, so this reads the reference marker's frequency from
					// fsl(fsq(marker)). For example, reference 100 and span 5 give 105, which is
					// stored only when it differs from the marker's own fsl value.
					ushort reference = (ushort)(options.fsq(marker) + 1);
					double frequency = options.fsl((ushort)(reference - 1)) + span;
					if (frequency != options.fsl(marker))
					{
						report.htr(marker, frequency);
					}
				}
			}
		}
	}

	/// <summary>
	/// Writes display text for each active marker: a numbered header with its frequency, then one
	/// entry per slot using the hfm format and hfn unit. Slots with no level get placeholder text
	/// flagged for highlighting.
	/// </summary>
	private void FormatMarkers(SeriesReport report)
	{
		string valueFormat = Units.hfm(options.frh());
		string unit = Units.hfn(options.frh());
		for (ushort marker = 0; marker < 10; marker = (ushort)(marker + 1))
		{
			if (report.htn(marker))
			{
				double frequency = report.htu(marker);
				int number = marker + 1;
				report.htj(StringTable.nlv(429747097) + number.ToString() + StringTable.nlv(429732866) + frequency.ToString(StringTable.nlv(429730355)), marker);
				for (ushort slot = 0; slot < 5; slot = (ushort)(slot + 1))
				{
					string text = string.Empty;
					string prefix = SeriesReport.huc((Units.DetectorMode)slot);
					bool highlight = false;
					// Only marker 0's entry for the fqg slot is marked as selected.
					bool isSelected = marker == 0 && slot == (int)options.fqg();
					if (report.htm(marker, (Units.DetectorMode)slot))
					{
						text = prefix + report.htv(marker, (Units.DetectorMode)slot).ToString(valueFormat) + unit;
					}
					else
					{
						text = prefix + StringTable.nlv(429730342);
						highlight = true;
					}
					report.hth(text, marker, (Units.DetectorMode)slot, highlight, isSelected, options.frg());
				}
			}
			if (report.hto(marker))
			{
				double frequency = report.htu(marker);
				ushort reference = options.fsq(marker);
				double delta = frequency - report.htu(reference);
				string[] parts = new string[5]
				{
					StringTable.nlv(429730384),
					(marker + 1).ToString(),
					StringTable.nlv(429730370),
					(reference + 1).ToString(),
					StringTable.nlv(429730425)
				};
				report.htk(string.Concat(parts), marker);
				report.htl(delta.ToString(StringTable.nlv(429731482)) + StringTable.nlv(429729901), marker, options.frg());
				for (ushort slot = 0; slot < 5; slot = (ushort)(slot + 1))
				{
					string text = string.Empty;
					string prefix = SeriesReport.huc((Units.DetectorMode)slot);
					if (report.htm(marker, (Units.DetectorMode)slot))
					{
						// Both levels are converted from the frh display mode back to the default
						// mode before subtracting, so the difference is taken in default units.
						double difference = Units.hfl(options.frh(), report.htv(marker, (Units.DetectorMode)slot), Units.DisplayMode.ZALRENIA_UPLOADER_MODE_DEFAULT) - Units.hfl(options.frh(), report.htv(reference, (Units.DetectorMode)slot), Units.DisplayMode.ZALRENIA_UPLOADER_MODE_DEFAULT);
						text = prefix + difference.ToString(StringTable.nlv(429732407)) + StringTable.nlv(429730417);
					}
					else
					{
						text = prefix + StringTable.nlv(429730342);
					}
					report.hti(text, marker, (Units.DetectorMode)slot);
				}
			}
		}
	}

	/// <summary>
	/// Treats the first and last points as the ends of the span, so it relies on the trace running
	/// in increasing frequency order. Callers ensure it has more than one point.
	/// </summary>
	private bool IsInRange(double frequency, DataSeries trace)
	{
		if (frequency >= trace[0].hud)
		{
			return frequency <= trace[trace.Count - 1].hud;
		}
		return false;
	}

	/// <summary>
	/// Has three modes. newLine draws a new trace onto a fresh or cached canvas and stores that
	/// canvas. redraw composes the cached canvas again with current markers. blank composes the
	/// cached canvas with no trace. Returns null when nothing applies or drawing fails.
	/// </summary>
	private Bitmap DrawBitmap(DataSeries trace, double[] markerFrequencies, bool newLine, bool redraw, bool blank)
	{
		BitmapRenderer renderer = null;
		Bitmap result = null;
		try
		{
			if ((trace != null && trace.Count > 0) || blank)
			{
				renderer = new BitmapRenderer(options.frk(), options.frl());
				if (newLine)
				{
					// The canvas width equals the trace's point count, so a change in point count
					// starts a new canvas.
					renderer.mhq(GetCanvas(trace.Count, options.fqn(), false));
					if (renderer.mhp() != null)
					{
						if (options.fqt())
						{
							// Auto-scaling only widens the stored range: the top becomes the
							// larger of the old top and this trace's high, and the bottom the
							// smaller of the old bottom and its low.
							double high = -140.0;
							double low = 50.0;
							int position = 0;
							trace.phr(ref low, ref high, out position, out _);
							options.fqz(Math.Max(options.fqy(), (float)high));
							options.frb(Math.Min(options.fra(), (float)low));
						}
						else
						{
							options.fqz(options.fri());
							options.frb(options.frj());
						}
						renderer.mhy(trace, options.fqy(), options.fra(), options.frm(), options.frh());
						float top = options.fqu();
						float bottom = options.fqw();
						renderer.mhx(options.fqt(), options.fri(), options.frj(), options.frm(), ref top, ref bottom);
						options.fqv(top);
						options.fqx(bottom);
						renderer.mhu(options.fqs(), top, bottom);
						// The canvas is stored before mht builds the returned image, so later
						// redraws start from this canvas.
						StoreCanvas(renderer.mhp());
						result = renderer.mht(trace, markerFrequencies, options.fqo(), 0f);
					}
				}
				else if (redraw)
				{
					renderer.mhq(GetCanvas(trace.Count, options.fqn(), false));
					if (renderer.mhp() != null)
					{
						result = renderer.mht(trace, markerFrequencies, options.fqo(), 0f);
					}
				}
				else if (blank)
				{
					// Width 0 with keepSize reuses whatever canvas is cached.
					renderer.mhq(GetCanvas(0, options.fqn(), true));
					if (renderer.mhp() != null)
					{
						result = renderer.mht(null, markerFrequencies, options.fqo(), options.fqe());
					}
				}
			}
			if (renderer != null && !renderer.mhr())
			{
				outputQueue.Enqueue(StringTable.nlv(429730414) + renderer.mho());
			}
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.nlv(429729154) + ex.ToString());
		}
		return result;
	}

	/// <summary>
	/// Draws a whole spectrogram from stored records ending at index. With fqr on, the source is
	/// first replaced by the series mib derives from the first index + 1 records, and index moves
	/// to that series' last record.
	/// </summary>
	private Bitmap DrawHistory(SpectrumSeries spectrum, double[] markerFrequencies, ushort index)
	{
		BitmapRenderer renderer = null;
		Bitmap result = null;
		try
		{
			renderer = new BitmapRenderer(options.frk(), options.frl());
			SpectrumSeries source = null;
			if (options.fqr())
			{
				source = renderer.mib((ushort)(index + 1), spectrum, (ushort)options.fqn());
				index = (ushort)(source.kmb() - 1);
			}
			else
			{
				source = spectrum;
			}
			bool live = options.frd() == Units.sn.ZALRENIA_UPLOADER_SOURCE_LIVE;
			ushort maxRows = (ushort)options.fqn();
			ushort available = (ushort)(index + 1);
			if (live)
			{
				available = spectrum.kmb();
			}
			// Never draws more rows than fqn allows or records exist. Live mode counts all stored
			// records.
			ushort rows = Math.Min(maxRows, available);
			DataSeries[] history = BuildHistorySeries(source, rows, live ? ((ushort)(source.kmb() - 1)) : index);
			// Rows can be null when fewer records than rows exist, so the check skips nulls as
			// well as empty lines.
			if (history != null && history.Any((DataSeries line) => line != null && line.Count > 0))
			{
				renderer.mhq(GetCanvas(history[0].Count, options.fqn(), false));
				renderer.mhz(history, options.fqs(), options.fqt(), options.fri(), options.frj(), options.frm(), options.frh());
				StoreCanvas(renderer.mhp());
				result = renderer.mht(null, markerFrequencies, options.fqo(), 0f);
			}
			else
			{
				outputQueue.Enqueue(StringTable.nlv(429729189));
			}
			if (renderer != null && !renderer.mhr())
			{
				outputQueue.Enqueue(StringTable.nlv(429730414) + renderer.mho());
			}
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.nlv(429729258) + ex.ToString());
		}
		return result;
	}

	/// <summary>
	/// Returns rows lines, newest first: row 0 is lastIndex, row 1 is lastIndex - 1, and so on. For
	/// example, rows 5 and lastIndex 12 read records 12 down to 8. When lastIndex + 1 is below
	/// rows, the trailing entries stay null.
	/// </summary>
	private DataSeries[] BuildHistorySeries(SpectrumSeries spectrum, ushort rows, ushort lastIndex)
	{
		DataSeries[] result = new DataSeries[rows];
		ushort first = 0;
		if (lastIndex > rows - 1)
		{
			first = (ushort)(lastIndex - rows + 1);
		}
		ushort row = 0;
		for (ushort frame = first; frame <= lastIndex; frame = (ushort)(frame + 1))
		{
			TraceData record = spectrum.GetRecord((ushort)(lastIndex - row));
			ushort pointCount = record.hep();
			// Decimation uses the same 1500-point threshold and step as RenderTraces, with min,
			// max and toggle kept per line.
			bool decimate = pointCount > 1500;
			DataSeries line = new DataSeries();
			int step = 1;
			double maximum = -140.0;
			double minimum = 50.0;
			int toggle = 0;
			double offset = 0.0;
			if (decimate)
			{
				step = pointCount / 1200;
			}
			for (ushort point = 0; point < pointCount; point = (ushort)(point + 1))
			{
				double frequency = record.dta() + record.dtc() * point;
				double amplitude = record.dtx(point, null, false);
				double value = Units.hfl(Units.DisplayMode.ZALRENIA_UPLOADER_MODE_DEFAULT, amplitude + offset, options.frh());
				if (decimate)
				{
					DecimatePoint(point, step, value, frequency, ref toggle, ref line, ref maximum, ref minimum);
				}
				else
				{
					line.__n44dde708b831da9510ca118e(frequency, value, -140.0);
				}
			}
			result[row] = line;
			row = (ushort)(row + 1);
		}
		return result;
	}
}
