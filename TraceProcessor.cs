/*
 * Runs a background loop that drains a shared input queue of text messages, sweeps and settings.
 * It copies sweeps into a bounded local history, forwards every item to an output queue and, at
 * most every 20 seconds, compresses the shared history while holding its lock. After a burst of
 * queued sweeps, or every 200 ms when idle, it draws the current view and hands the result to
 * ChartState. That view can hold normal, minimum, peak, maximum and merged traces with optional
 * point reduction, waterfall and spectrum bitmaps, Wi-Fi channel bars, marker tables, callouts and
 * detector lines. The public Render methods draw from the shared TraceSet under its monitor.
 * ChartState is created lazily by the worker, so those methods need the worker to have run while
 * enabled, and all errors and reports travel back as strings on the output queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using SharpDX.Mathematics.Interop;
using SharpDX.DirectWrite;

internal sealed class TraceProcessor
{
    /// <summary>
    /// Grey used by BuildMarkerTable for the placeholder row of a track that has no levels.
    /// </summary>
    private readonly RawColor4 disabledColor = new RawColor4(0.6627451f, 0.6627451f, 0.6627451f, 1f);
    /// <summary>
    /// Row colour for the mode GetDisplayedMode picks, so the table marks the same level that the
    /// marker texts and detector follow.
    /// </summary>
    private readonly RawColor4 selectedColor = new RawColor4(1f, 0.527451f, 0.47843137f, 1f);
    /// <summary>
    /// Input from the device side: strings, SignalProfile sweeps, AnalyzerSettings or any other
    /// object. The worker takes at most one item per pass.
    /// </summary>
    private ConcurrentQueue<object> incomingQueue;
    /// <summary>
    /// Everything the worker relays or reports lands here in order: forwarded items, error texts
    /// and status lines. It is typed as object, so the reader must test each entry's type.
    /// </summary>
    private ConcurrentQueue<object> outgoingQueue;
    /// <summary>
    /// Capacity of the worker's private TraceSet and the cap on the Wi-Fi history depth. It is
    /// static and writable, so a change reaches every later worker start and every later Wi-Fi
    /// draw.
    /// </summary>
    public static ushort MaxTracePoints = 100;
    /// <summary>
    /// Replaced on each StartWorker; StopWorker cancels whichever source is current at that moment.
    /// </summary>
    private CancellationTokenSource cancellation;
    /// <summary>
    /// Written by PauseWorker and ResumeWorker from other threads and read by the worker without a
    /// lock, hence volatile.
    /// </summary>
    private volatile bool paused;
    private Thread workerThread = null;
    /// <summary>
    /// History shared with the caller. The worker compresses it and every public Render method
    /// draws from it, each while holding Monitor on this object.
    /// </summary>
    private TraceSet traceStore;
    /// <summary>
    /// While true the worker skips its periodic compression of the shared history, so stored traces
    /// keep their full form.
    /// </summary>
    private volatile bool frozen = false;
    /// <summary>
    /// Source of the sweep still being filled; TakeLiveSource locks on this object before reading
    /// it.
    /// </summary>
    private EventLog liveSource = null;
    /// <summary>
    /// Stays null until the worker's first pass with enabled set. Until then IsMainDevice is false
    /// and the public Render methods have no ChartState to read.
    /// </summary>
    private ChartState chartState = null;

    public bool GetFrozen()
    {
        return frozen;
    }

    public void SetFrozen(bool value)
    {
        frozen = value;
    }

    /// <summary>
    /// Returns Snapshot() from the live source only when its GetValidPointCount() count is above zero, otherwise null.
    /// The count test and the Snapshot() call run inside one Monitor hold on liveSource, and any
    /// exception turns into a null result instead of reaching the drawing code.
    /// </summary>
    internal EventLog TakeLiveSource()
    {
        EventLog result = null;
        try
        {
            Monitor.Enter(liveSource);
            if (liveSource != null && liveSource.GetValidPointCount() > 0)
            {
                result = liveSource.Snapshot();
            }
        }
        catch (Exception)
        {
            result = null;
        }
        finally
        {
            Monitor.Exit(liveSource);
        }
        return result;
    }

    public ChartState GetAnalyzer()
    {
        return chartState;
    }

    /// <summary>
    /// Last waterfall canvas. GetCanvasCopy hands out clones of it and StoreCanvas replaces it, so
    /// each scroll continues from the previous frame.
    /// </summary>
    private Bitmap canvasCache = null;
    /// <summary>
    /// Set by ResetBitmap. The worker clears its local history and this flag at its next dequeue or
    /// idle check.
    /// </summary>
    private volatile bool resetPending = false;
    /// <summary>
    /// When false the worker still relays every item, but it neither creates ChartState nor adds
    /// sweeps to its local history.
    /// </summary>
    private volatile bool enabled = true;
    /// <summary>
    /// Guards the render stopwatch and the timing counters, so LogStatusReport never reads a
    /// half-updated total and count.
    /// </summary>
    private readonly object counterLock = new object();
    /// <summary>
    /// Measures one RefreshDisplay draw; the result feeds TotalSweepMs, MaxSweepMs and SweepCount.
    /// </summary>
    private Stopwatch renderWatch = new Stopwatch();
    /// <summary>
    /// Time since the last draw attempt. Throttled non-live refreshes within 100 ms of it are
    /// skipped.
    /// </summary>
    private Stopwatch throttleWatch = new Stopwatch();

    public bool GetEnabled() => enabled;

    public void SetEnabled(bool value) => enabled = value;

    /// <summary>
    /// False when chartState is null, because the lifted comparison of a null result with the enum
    /// value is false. WorkerLoop relies on this to reach chartState methods only after the object
    /// exists.
    /// </summary>
    private bool IsMainDevice() => chartState?.GetUnits() == TraceData.Alignment.MAIN_SUBORDINATE_DEVICE;

    public ConcurrentQueue<object> GetOutgoingQueue() => outgoingQueue;

    /// <summary>
    /// Shares the incoming queue, live source and history with the caller, but owns a new outgoing
    /// queue. ChartState stays null until the worker creates it.
    /// </summary>
    public TraceProcessor(ConcurrentQueue<object> incoming, EventLog live, TraceSet store)
    {
        incomingQueue = incoming;
        outgoingQueue = new ConcurrentQueue<object>();
        cancellation = new CancellationTokenSource();
        chartState = null;
        liveSource = live;
        traceStore = store;
    }

    /// <summary>
    /// Statistics gathered by the worker for the status report. Being a struct, it is copied whole
    /// by GetCounters, so callers get a snapshot that later increments do not change.
    /// </summary>
    public struct WorkerCounters
    {
        /// <summary>
        /// Live refreshes that drew, counted when the queue ran empty after a sweep.
        /// </summary>
        public uint RefreshCount;
        /// <summary>
        /// Settings items that ChartState applied without throwing.
        /// </summary>
        public uint ScanCount;
        /// <summary>
        /// Text messages relayed from the input queue.
        /// </summary>
        public uint MessageCount;
        /// <summary>
        /// Refreshes made on the 200 ms idle timer. Throttled skips count here too, since
        /// RefreshDisplay returns true for them.
        /// </summary>
        public uint IdleRefreshCount;
        /// <summary>
        /// Rendering cycles computed
        /// </summary>
        public uint SweepCount;
        /// <summary>
        /// Total rendering time in ms
        /// </summary>
        public long TotalSweepMs;
        /// <summary>
        /// Max rendering time in ms
        /// </summary>
        public uint MaxSweepMs;
        /// <summary>
        /// Non-live refreshes dropped because the previous draw attempt was less than 100 ms
        /// earlier.
        /// </summary>
        public uint SkippedRefreshCount;
    }

    internal WorkerCounters GetCounters() => counters;

    private WorkerCounters counters;

    /// <summary>
    /// Replaces the whole struct, so every counter, the timing totals included, restarts at zero.
    /// LogStatusReport calls this after each report.
    /// </summary>
    internal void ResetCounters() => counters = new WorkerCounters();

    /// <summary>
    /// Body of the worker thread. Each pass honours pause, makes sure ChartState exists and commits
    /// its settings, takes at most one queued item and handles it by type. It then either does a
    /// live refresh, once the queue is empty after a sweep, or an idle refresh every 200 ms. It
    /// sleeps 10 ms only when nothing was dequeued, so a backlog drains at full speed and drawing
    /// waits until it is gone. An uncaught exception posts a formatted message and ends the thread.
    /// </summary>
    private void WorkerLoop(CancellationToken token)
    {
        try
        {
            // Private history holding up to MaxTracePoints sweeps. It is filled with clones, so
            // later changes to the relayed sweep objects cannot alter it, and only this thread
            // touches it.
            TraceSet localStore = new TraceSet(MaxTracePoints);
            SignalProfile sweep;
            string text;
            object item;
            int pointBudget;
            // Time since the last refresh that drew; it drives the 200 ms idle refresh.
            Stopwatch refreshWatch = Stopwatch.StartNew();
            // Time since the last compression try or settings change; compression is tried at most
            // every 20 seconds.
            Stopwatch compressWatch = Stopwatch.StartNew();
            // Non-null means a sweep has arrived since the last live refresh. It is cleared after
            // that refresh whether or not anything drew.
            SignalProfile lastSweep = null;
            throttleWatch.Start();
            while (!token.IsCancellationRequested)
            {
                // Waits in 100 ms slices, so a cancel during pause ends the loop within one slice.
                while (paused && !token.IsCancellationRequested)
                {
                    token.WaitHandle.WaitOne(100);
                }
                bool refreshed;
                int traceFactor;
                AnalyzerSettings settings;
                bool received = false;
                refreshed = false;
                if (!token.IsCancellationRequested)
                {
                    // ChartState is built here, on the worker thread, and only while enabled.
                    if (enabled && chartState == null)
                    {
                        chartState = new ChartState();
                    }
                    if (enabled && chartState != null)
                    {
                        // Commits pending settings once per pass, before any item is handled or
                        // drawn.
                        chartState.CommitSettings();
                    }
                    if (incomingQueue.TryDequeue(out item))
                    {
                        received = true;
                        // A reset requested through ResetBitmap takes effect before the new item
                        // is handled.
                        if (resetPending)
                        {
                            ResetLocalStore(localStore);
                        }
                        text = item as string;
                        if (text != null)
                        {
                            // A message starting with "#a" also clears the local history before it
                            // is relayed.
                            if (text.Length >= 2 && text[0] == '#' && text[1] == 'a')
                            {
                                ResetLocalStore(localStore);
                            }
                            outgoingQueue.Enqueue(text);
                            counters.MessageCount++;
                        }
                        else
                        {
                            sweep = item as SignalProfile;
                            if (sweep != null)
                            {
                                // Sweeps enter the local history only for the main device layout;
                                // otherwise they are only relayed.
                                if (enabled && IsMainDevice())
                                {
                                    string addError;
                                    localStore.AddTrace(sweep.Clone(), true, out addError);
                                    lastSweep = sweep;
                                }
                                // Every sweep is relayed, whether or not it was stored locally.
                                outgoingQueue.Enqueue(sweep);
                                TimeSpan elapsed = compressWatch.Elapsed;
                                // Compression is tried on a sweep arriving at least 20 seconds
                                // after the previous try or settings change. The timer restarts
                                // even when frozen skips the work, so a long freeze does not cause
                                // a burst of tries afterwards.
                                if (elapsed.TotalSeconds > 20)
                                {
                                    compressWatch.Restart();
                                    if (!frozen)
                                    {
                                        bool compressed = true;
                                        string compressError = string.Empty;
                                        try
                                        {
                                            try
                                            {
                                                // The point budget is three sweeps at two values per
                                                // point, raised to at least 131072. When the budget
                                                // is raised, traceFactor becomes the number of
                                                // sweeps that fit in it. For 1000 points: 1000*2*3 =
                                                // 6000 is below the floor, so the budget becomes
                                                // 131072 and traceFactor becomes 131072/2000 = 65.
                                                // For 30000 points the budget stays 180000 and
                                                // traceFactor stays 3.
                                                // The lock is taken first, so the finally below
                                                // always releases a lock that is held.
                                                Monitor.Enter(traceStore);
                                                traceFactor = 3;
                                                pointBudget = sweep.GetLength() * 2 * traceFactor;
                                                if (pointBudget < 131072)
                                                {
                                                    pointBudget = 131072;
                                                    traceFactor = pointBudget / (sweep.GetLength() * 2);
                                                }
                                                // Compresses only when at least traceFactor traces
                                                // are still uncompressed, so a short history is left
                                                // as it is.
                                                if (traceStore.CountUncompressed(10) >= traceFactor)
                                                {
                                                    compressed = traceStore.CompressTraces(out compressError, 10, pointBudget, true, true, false);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // A throw during compression is reported and the
                                                // worker carries on. compressed stays true, so the
                                                // check below posts nothing more.
                                                PostMessage(ObfuscatedStringCache.GetString(667322502) + ex.ToString());
                                            }
                                        }
                                        finally
                                        {
                                            Monitor.Exit(traceStore);
                                        }
                                        // A false result is reported only when it came with error
                                        // text.
                                        if (!compressed && !string.IsNullOrEmpty(compressError))
                                        {
                                            PostMessage(compressError);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                settings = item as AnalyzerSettings;
                                if (settings != null)
                                {
                                    // A settings change restarts the compression timer, so the
                                    // next compression comes at least 20 seconds after it.
                                    compressWatch.Restart();
                                    // ScanCount rises only when ChartState accepted the settings.
                                    // The settings are relayed and the local history cleared
                                    // either way.
                                    if (ApplySettings(settings))
                                    {
                                        counters.ScanCount++;
                                    }
                                    outgoingQueue.Enqueue(settings);
                                    ResetLocalStore(localStore);
                                }
                                else if (item != null)
                                {
                                    // Any other non-null item passes through unchanged; a null
                                    // item is dropped.
                                    outgoingQueue.Enqueue(item);
                                }
                            }
                        }
                    }
                    else if (lastSweep != null)
                    {
                        // Runs only when the queue is empty after at least one sweep, so several
                        // sweeps queued together lead to a single live refresh.
                        if (RefreshDisplay(localStore, true))
                        {
                            refreshWatch.Restart();
                            refreshed = true;
                            counters.RefreshCount++;
                        }
                        lastSweep = null;
                    }
                    // Idle path: runs when no live refresh drew this pass and more than 200 ms
                    // have passed since the last draw. The timer restarts whether or not anything
                    // is then drawn.
                    if (!refreshed && refreshWatch.ElapsedMilliseconds > 200)
                    {
                        refreshWatch.Restart();
                        if (resetPending)
                        {
                            ResetLocalStore(localStore);
                        }
                        // IsMainDevice is tested first, so chartState is known to exist before
                        // GetProjection. MODE_POWER_METER, MODE_ZERO_SPAN and MODE_GEN_CW get no
                        // idle redraw.
                        if (enabled && IsMainDevice()
                            && chartState.GetProjection() != TraceData.AnalyzerMode.MODE_POWER_METER
                            && chartState.GetProjection() != TraceData.AnalyzerMode.MODE_ZERO_SPAN
                            && chartState.GetProjection() != TraceData.AnalyzerMode.MODE_GEN_CW
                            && RefreshDisplay(localStore, false))
                        {
                            refreshed = true;
                            counters.IdleRefreshCount++;
                        }
                    }
                }
                // Sleeping only after an empty dequeue keeps backlog handling quick while an idle
                // loop still yields the processor.
                if (!token.IsCancellationRequested && !received)
                {
                    Thread.Sleep(10);
                }
            }
        }
        catch (Exception ex)
        {
            // After this message the thread ends. IsAlive then turns false, so StartWorker can
            // start a fresh thread.
            outgoingQueue.Enqueue(string.Format(ObfuscatedStringCache.GetString(667322547), ex));
        }
    }

    /// <summary>
    /// Hands the settings to ChartState and turns a throw into a message plus false. With
    /// chartState null it does nothing and returns true.
    /// </summary>
    private bool ApplySettings(AnalyzerSettings settings)
    {
        bool success = true;
        try
        {
            chartState?.ApplyProfile(settings);
        }
        catch (Exception ex)
        {
            PostMessage(ObfuscatedStringCache.GetString(667322136) + ex.ToString());
            success = false;
        }
        return success;
    }

    /// <summary>
    /// Chooses one draw for the current ChartState and times it. Wi-Fi capture goes to
    /// DrawChannelLevels. A selected view draws only on live refreshes: DrawLiveTraces on the local
    /// history when highlighted, otherwise the summary page from the shared history under its lock.
    /// A busy view computes one level trace, and everything else uses DrawTraces. The live flag
    /// goes in as the Draw methods' replay argument. Returns whether something drew, or true for a
    /// throttled skip.
    /// </summary>
    private bool RefreshDisplay(TraceSet store, bool live)
    {
        bool drawn;
        long elapsed;
        // Throttled when highlighted, or when none of capture, selected and busy is set. The last
        // three tests bind as one group because && ranks above ||.
        bool throttled = chartState.GetIsHighlighted() || !chartState.GetHasCapture() && !chartState.GetIsSelected() && !chartState.GetIsBusy();
        // & binds before &&, so this reads as (not live and throttled) and under 100 ms: live
        // refreshes are never skipped. A skip still returns true, so the idle caller counts it as
        // an idle refresh.
        if (!live & throttled && throttleWatch.ElapsedMilliseconds < 100)
        {
            counters.SkippedRefreshCount++;
            return true;
        }
        // Restarted for every draw attempt, so the 100 ms window runs from the last attempt,
        // successful or not.
        throttleWatch.Restart();
        lock (counterLock)
        {
            renderWatch.Restart();
        }
        drawn = false;
        if (chartState.GetHasCapture() && chartState.GetProjection() == TraceData.AnalyzerMode.MODE_WIFI_ANALYZER)
        {
            drawn = DrawChannelLevels(store, 0, false);
        }
        else if (chartState.GetIsSelected())
        {
            if (live)
            {
                if (chartState.GetIsHighlighted())
                {
                    drawn = DrawLiveTraces(store, live, 0, false, true);
                }
                else
                {
                    try
                    {
                        Monitor.Enter(traceStore);
                        drawn = DrawSummaryPage(traceStore, 0);
                    }
                    finally
                    {
                        Monitor.Exit(traceStore);
                    }
                }
            }
        }
        else if (chartState.GetIsBusy())
        {
            drawn = DrawLevelTrace(store, live, 0);
        }
        else
        {
            drawn = DrawTraces(store, live, 0, false, true, false);
        }
        // Every attempt is timed and counted, including ones that drew nothing. MaxSweepMs keeps
        // the longest single draw.
        lock (counterLock)
        {
            renderWatch.Stop();
            elapsed = renderWatch.ElapsedMilliseconds;
            counters.TotalSweepMs += elapsed;
            counters.MaxSweepMs = (uint)Math.Max(elapsed, counters.MaxSweepMs);
            counters.SweepCount++;
        }
        return drawn;
    }

    /// <summary>
    /// The flag is cleared before the store is emptied, so a reset requested during the clear
    /// survives until the next check.
    /// </summary>
    private void ResetLocalStore(TraceSet store)
    {
        resetPending = false;
        store.ResetStore();
    }

    /// <summary>
    /// Force waterfall reintialization
    /// </summary>
    public void ResetBitmap(bool reset)
    {
        // Disposes the cached canvas, so the next waterfall or spectrum image starts from a new
        // one. reset true asks the worker to clear its local history as well; false withdraws any
        // request still pending.
        canvasCache?.Dispose();
        canvasCache = null;
        resetPending = reset;
    }

    /// <summary>
    /// Draws all enabled traces from the shared history at index with replay false, so the merged
    /// trace is rebuilt. The history's monitor is held for the whole draw, so this waits while the
    /// worker is compressing.
    /// </summary>
    public void RenderAllTraces(ushort index, bool waterfall, bool reduce, bool skipOverlays)
    {
        try
        {
            Monitor.Enter(traceStore);
            DrawTraces(traceStore, false, index, waterfall, reduce, skipOverlays);
        }
        finally
        {
            Monitor.Exit(traceStore);
        }
    }

    /// <summary>
    /// Computes the single level trace for index and stores its total power in ChartState; no frame
    /// is published.
    /// </summary>
    public void RenderSingleTrace(ushort index)
    {
        try
        {
            Monitor.Enter(traceStore);
            DrawLevelTrace(traceStore, false, index);
        }
        finally
        {
            Monitor.Exit(traceStore);
        }
    }

    /// <summary>
    /// Publishes the first enabled mode's trace at index as a list of points. In this path traces
    /// over 1500 points are always reduced.
    /// </summary>
    public void RenderMarkerTrace(ushort index)
    {
        try
        {
            Monitor.Enter(traceStore);
            DrawMarkerTrace(traceStore, false, index);
        }
        finally
        {
            Monitor.Exit(traceStore);
        }
    }

    /// <summary>
    /// Publishes the trace in the primary style for index, falling back by priority when that mode
    /// is off. When highlighted, a detector image is added.
    /// </summary>
    public void RenderDetailTrace(ushort index)
    {
        try
        {
            Monitor.Enter(traceStore);
            DrawDetailTrace(traceStore, index, chartState.GetPrimaryStyle(), true);
        }
        finally
        {
            Monitor.Exit(traceStore);
        }
    }

    /// <summary>
    /// In Wi-Fi mode this publishes per-channel history maxima instead. The early return still runs
    /// the finally block, so the lock is released. Other modes publish the secondary-style trace
    /// without an image.
    /// </summary>
    public void RenderPeakHold(ushort index)
    {
        try
        {
            Monitor.Enter(traceStore);
            if (chartState.GetProjection() == TraceData.AnalyzerMode.MODE_WIFI_ANALYZER)
            {
                DrawWifiTrace(traceStore, index);
                return;
            }
            DrawDetailTrace(traceStore, index, chartState.GetSecondaryStyle(), false);
        }
        finally
        {
            Monitor.Exit(traceStore);
        }
    }

    /// <summary>
    /// Rebuilds the summary page walking back from index. For the main device layout
    /// DrawSummaryPage starts from the newest trace instead.
    /// </summary>
    public void ExportTraceData(ushort index)
    {
        try
        {
            Monitor.Enter(traceStore);
            DrawSummaryPage(traceStore, index);
        }
        finally
        {
            Monitor.Exit(traceStore);
        }
    }

    /// <summary>
    /// startup forces the per-channel texts on and turns the 40, 80 and 160 groupings off.
    /// </summary>
    public void RenderChannelLabels(ushort index, bool startup)
    {
        try
        {
            Monitor.Enter(traceStore);
            DrawChannelLevels(traceStore, index, startup);
        }
        finally
        {
            Monitor.Exit(traceStore);
        }
    }

    /// <summary>
    /// Draws only the bitmap from the shared history: the newest trace while not frozen, the merged
    /// one while frozen.
    /// </summary>
    public void RenderBitmapTrace(ushort index, bool waterfall, bool reduce)
    {
        try
        {
            Monitor.Enter(traceStore);
            DrawLiveTraces(traceStore, false, index, waterfall, reduce);
        }
        finally
        {
            Monitor.Exit(traceStore);
        }
    }

    public void PauseWorker()
    {
        if (!paused)
        {
            paused = true;
            // Only the flag and a 50 ms wait: the worker checks the flag at the top of its loop,
            // so a pass already under way may still be running when this returns.
            Thread.Sleep(50);
        }
    }

    public void ResumeWorker()
    {
        paused = false;
    }

    /// <summary>
    /// Starts a new background thread only when none is alive. The token is copied into a local, so
    /// each thread watches the source created for it even after cancellation is replaced, and
    /// IsBackground keeps the thread from holding the process open.
    /// </summary>
    public void StartWorker()
    {
        if (workerThread == null || !workerThread.IsAlive)
        {
            cancellation = new CancellationTokenSource();
            CancellationToken token = cancellation.Token;
            workerThread = new Thread(() => WorkerLoop(token))
            {
                IsBackground = true
            };
            workerThread.Start();
        }
    }

    /// <summary>
    /// Cancels, then waits up to 5 seconds. The loop sees the cancel at its next check, after its
    /// current item or draw and at most one 10 ms sleep or 100 ms pause slice. Past the timeout a
    /// message is queued and the thread is aborted.
    /// </summary>
    public void StopWorker()
    {
        if (workerThread != null)
        {
            if (workerThread.IsAlive)
            {
                cancellation.Cancel();
                if (!workerThread.Join(5000))
                {
                    /// don't wait forever
                    PostMessage(ObfuscatedStringCache.GetString(667322182));
                    workerThread.Abort();
                }
            }
        }
    }

    /// <summary>
    /// Builds the main frame. It takes the newest stored trace and the live sweep and fills one
    /// full-length trace per enabled mode, point by point, with statistics over the last depth
    /// sweeps. Long traces are optionally reduced, the chosen traces are converted to screen
    /// coordinates and published with marker, path, label and detector overlays and an optional
    /// bitmap. The arrays follow the order normal, minimum, peak, maximum, average and are matched
    /// to TraceData.Mode by casting, so those enum values must be 0 to 4 in that order. Returns
    /// false when SelectSources finds nothing or an exception was reported.
    /// </summary>
    private bool DrawTraces(TraceSet store, bool replay, ushort index, bool waterfall, bool reduce, bool skipOverlays)
    {
        bool success = true;
        try
        {
            SignalProfile stored;
            EventLog live;
            ushort lastIndex;
            if (!SelectSources(store, index, out stored, out live, out lastIndex, out _))
            {
                return false;
            }
            bool mainDevice = IsMainDevice();
            bool highlighted = chartState.GetIsHighlighted();
            bool frozenView = chartState.GetIsFrozen();
            bool labeledMarkers = chartState.GetMarkerCount() > 0 && chartState.HasLabeledMarkers();
            // Normal is also forced on while highlighted and not frozen, and whenever labelled
            // markers exist, because BuildBitmap and BuildMarkerLabels read traces[0]. Average is
            // forced on while highlighted and frozen, because BuildBitmap then reads traces[4].
            bool showNormal = (chartState.GetMaskFlags()[0] || highlighted && !frozenView) | labeledMarkers;
            bool showMaximum = chartState.GetMaskFlags()[3];
            bool showPeak = chartState.GetMaskFlags()[2];
            bool showAverage = chartState.GetMaskFlags()[4] || highlighted & frozenView;
            bool showMinimum = chartState.GetMaskFlags()[1];
            SignalProfile merged = null;
            // Skipped on replay draws; the live refresh passes true here. The main device layout
            // refreshes the store's merged trace with the live sweep and reads it back through
            // GetMergedTrace; otherwise merged takes MaxTrace over traces 0 to lastIndex.
            if (!replay & showAverage)
            {
                if (mainDevice)
                {
                    store.UpdateMergedTrace(null, live, false);
                }
                else
                {
                    merged = store.MaxTrace(0, lastIndex);
                }
            }
            bool[] shown = new bool[] { showNormal, showMinimum, showPeak, showMaximum, showAverage };
            // Geometry comes from the stored trace when there is one, else from the live sweep;
            // SelectSources has already made sure that at least one of them exists.
            ushort length = stored != null ? stored.GetLength() : live.GetLength();
            double start = stored != null ? stored.GetStart() : live.GetStart();
            double step = stored != null ? stored.GetStep() : live.GetStep();
            double end = stored != null ? stored.GetEnd() : live.GetEnd();
            SignalProfile[] traces = new SignalProfile[5];
            for (int mode = 0; mode < 5; mode++)
            {
                if (shown[mode])
                {
                    traces[mode] = new SignalProfile(start, step, length);
                }
            }
            SignalProfile[] reduced = new SignalProfile[5];
            SignalProfile[] selected = new SignalProfile[5];
            bool reducing = false;
            int factor = 1;
            int[] phase = new int[5];
            double[] highs = new double[5];
            double[] lows = new double[5];
            if (stored != null || live != null)
            {
                // Reduction applies only when requested and above 1500 points; otherwise factor
                // stays 1.
                reducing = reduce && length > 1500;
                if (reducing)
                {
                    PrepareReduction(length, start, end, shown, reduced, highs, lows, out factor);
                }
            }
            // The loop runs over the stored length, or over the live count from GetValidPointCount() when nothing
            // is stored. With both present, points beyond the live count come from the stored
            // trace.
            ushort sampleCount = stored != null ? stored.GetLength() : live.GetValidPointCount();
            // History depth handed to ComputeHistory, read from ChartState's GetVersion.
            uint depth = chartState.GetVersion();
            ushort normalPosition = 0;
            ushort maximumPosition = 0;
            ushort peakPosition = 0;
            ushort minimumPosition = 0;
            ushort averagePosition = 0;
            for (ushort point = 0; point < sampleCount; point++)
            {
                bool fromLive = false;
                // Live data wins for points the live sweep already holds, so a partly filled sweep
                // is drawn over the previous complete one.
                double level = ReadLevel(stored, live, point, out fromLive);
                if (showNormal)
                {
                    StoreSample(traces[0], reducing, point, factor, level, phase, TraceData.Mode.NORMAL, reduced, highs, lows, ref normalPosition);
                }
                double high = level;
                double low = level;
                double mean = level;
                // History needs one stored trace for a live point, or two for a stored point. A
                // stored point is itself the newest trace, so ComputeHistory then reads only the
                // traces before it, and lastIndex > 0 keeps lastIndex - 1 from wrapping.
                if (fromLive && store.GetCount() > 0 || !fromLive && store.GetCount() > 1 && lastIndex > 0)
                {
                    if (showMaximum | showPeak | showMinimum)
                    {
                        ComputeHistory(fromLive, lastIndex, depth, store, point, ref high, ref low, ref mean);
                    }
                }
                if (showMinimum)
                {
                    StoreSample(traces[1], reducing, point, factor, mean, phase, TraceData.Mode.MINIMUM, reduced, highs, lows, ref minimumPosition);
                }
                if (showMaximum)
                {
                    StoreSample(traces[3], reducing, point, factor, low, phase, TraceData.Mode.MAXIMUM, reduced, highs, lows, ref maximumPosition);
                }
                if (showPeak)
                {
                    StoreSample(traces[2], reducing, point, factor, high, phase, TraceData.Mode.PEAK, reduced, highs, lows, ref peakPosition);
                }
                if (showAverage)
                {
                    // When no merged source exists, no sample is written and the average trace
                    // keeps its initial values.
                    SignalProfile mergedSource = !mainDevice ? merged : store?.GetMergedTrace();
                    if (mergedSource != null)
                    {
                        double mergedLevel = mergedSource.GetLevelCorrected(point, null, false);
                        StoreSample(traces[4], reducing, point, factor, mergedLevel, phase, TraceData.Mode.AVERAGE, reduced, highs, lows, ref averagePosition);
                    }
                }
            }
            // X positions are computed once, from the first enabled mode's chosen trace. All
            // chosen traces have that same length, reduced or not, so they can share the
            // positions.
            float[] positions = null;
            // If no mode is enabled, positions stays null and no trace frame is built, though the
            // overlays are still published.
            ushort rowLength = sampleCount;
            for (ushort mode = 0; mode < 5; mode++)
            {
                if (shown[mode])
                {
                    PickTrace((TraceData.Mode)mode, reduced, selected, traces);
                    if (positions == null)
                    {
                        SignalProfile first = selected[mode];
                        rowLength = first.GetLength();
                        if (rowLength > 0)
                        {
                            positions = new float[rowLength];
                            for (ushort i = 0; i < rowLength; i++)
                            {
                                double frequency = first.GetPosition(i);
                                positions[i] = FrequencyToX(frequency);
                            }
                        }
                    }
                }
            }
            MapSurface markers = null;
            MapSurface paths = null;
            List<LabelPainter> labels = null;
            StateHolder detector = null;
            Bitmap image = null;
            // Markers, paths and labels read the full-resolution traces, while the detector lines
            // and the bitmap read the chosen, possibly reduced, ones.
            if (!skipOverlays)
            {
                bool anyTrack = chartState.AnyTrackEnabled();
                if (anyTrack)
                {
                    markers = BuildMarkerSurface(traces);
                }
                if (chartState.GetIsRecording() && chartState.GetPathCount() > 0)
                {
                    paths = BuildPathSurface(traces);
                }
                if (labeledMarkers)
                {
                    labels = BuildMarkerLabels(traces[0]);
                }
                if (chartState.HasRoutes())
                {
                    detector = BuildDetectorState(chartState.GetFirstRoute(), chartState.GetSecondRoute(), selected);
                }
                // BuildBitmap returns null unless the view is highlighted and the store holds
                // traces.
                image = BuildBitmap(store, selected, waterfall, replay, anyTrack, index);
            }
            float[][] levels = new float[5][];
            for (ushort mode = 0; mode < 5; mode++)
            {
                float[] row = null;
                if (shown[mode] && rowLength > 0)
                {
                    row = new float[rowLength];
                    for (ushort i = 0; i < rowLength; i++)
                    {
                        float value = selected[mode].GetValueAt(i);
                        row[i] = LevelToY(value);
                    }
                }
                levels[mode] = row;
            }
            ActiveSource frame = null;
            // levels is never null at this point, so positions alone decides whether a frame is
            // built.
            if (positions != null && levels != null)
            {
                frame = new ActiveSource(positions, levels, chartState.GetBottomOffset(), chartState.GetSpacing());
            }
            // A frame and all its overlays reach ChartState in one call.
            PublishFrame(frame, markers, paths, image, null, labels, detector);
        }
        catch (Exception ex)
        {
            PostMessage(ObfuscatedStringCache.GetString(667322263) + ex.ToString());
            success = false;
        }
        return success;
    }

    /// <summary>
    /// Bitmap-only variant. It shows the normal trace from the newest stored sweep, or the merged
    /// trace while frozen, and ignores the live sweep's samples and any history statistics. Only
    /// the image is published.
    /// </summary>
    private bool DrawLiveTraces(TraceSet store, bool replay, ushort index, bool waterfall, bool reduce)
    {
        bool success = true;
        try
        {
            SignalProfile stored;
            EventLog live;
            ushort lastIndex;
            if (!SelectSources(store, index, out stored, out live, out lastIndex, out _))
            {
                return false;
            }
            bool mainDevice = IsMainDevice();
            bool showNormal = !chartState.GetIsFrozen();
            bool showAverage = !showNormal;
            SignalProfile merged = null;
            if (!replay & showAverage)
            {
                if (mainDevice)
                {
                    // Here the merged trace is refreshed without the live sweep.
                    store.UpdateMergedTrace(null, null, false);
                }
                else
                {
                    merged = store.MaxTrace(0, lastIndex);
                }
            }
            bool[] shown = new bool[] { showNormal, false, false, false, showAverage };
            ushort length = stored.GetLength();
            double start = stored.GetStart();
            double step = stored.GetStep();
            double end = stored.GetEnd();
            SignalProfile[] traces = new SignalProfile[5];
            for (int mode = 0; mode < 5; mode++)
            {
                if (shown[mode])
                {
                    traces[mode] = new SignalProfile(start, step, length);
                }
            }
            SignalProfile[] reduced = new SignalProfile[5];
            SignalProfile[] selected = new SignalProfile[5];
            bool reducing = false;
            int factor = 1;
            int[] phase = new int[5];
            double[] highs = new double[5];
            double[] lows = new double[5];
            if (stored != null)
            {
                reducing = reduce && length > 1500;
                if (reducing)
                {
                    PrepareReduction(length, start, end, shown, reduced, highs, lows, out factor);
                }
            }
            ushort sampleCount = stored.GetLength();
            ushort normalPosition = 0;
            ushort averagePosition = 0;
            for (ushort point = 0; point < sampleCount; point++)
            {
                double level = 0;
                if (stored != null)
                {
                    level = stored.GetLevelCorrected(point, null, false);
                }
                if (showNormal)
                {
                    StoreSample(traces[0], reducing, point, factor, level, phase, TraceData.Mode.NORMAL, reduced, highs, lows, ref normalPosition);
                }
                if (showAverage)
                {
                    SignalProfile mergedSource;
                    if (!mainDevice)
                    {
                        mergedSource = merged;
                    }
                    else
                    {
                        mergedSource = store?.GetMergedTrace();
                    }
                    if (mergedSource != null)
                    {
                        double mergedLevel = mergedSource.GetLevelCorrected(point, null, false);
                        StoreSample(traces[4], reducing, point, factor, mergedLevel, phase, TraceData.Mode.AVERAGE, reduced, highs, lows, ref averagePosition);
                    }
                }
            }
            for (int mode = 0; mode < 5; mode++)
            {
                if (shown[mode])
                {
                    PickTrace((TraceData.Mode)mode, reduced, selected, traces);
                }
            }
            Bitmap image = null;
            image = BuildBitmap(store, selected, waterfall, replay, false, index);
            PublishFrame(null, null, null, image, null, null, null);
        }
        catch (Exception ex)
        {
            PostMessage(ObfuscatedStringCache.GetString(667322294) + ex.ToString());
            success = false;
        }
        return success;
    }

    /// <summary>
    /// Samples the traces the same way as DrawTraces but builds no overlays. It then publishes the
    /// first enabled mode's chosen trace as frequency and level points in a StateHolder. Reduction
    /// here ignores any request and applies whenever the length exceeds 1500.
    /// </summary>
    private bool DrawMarkerTrace(TraceSet store, bool replay, ushort index)
    {
        bool success = true;
        try
        {
            SignalProfile stored;
            EventLog live;
            ushort lastIndex;
            if (!SelectSources(store, index, out stored, out live, out lastIndex, out _))
            {
                return false;
            }
            bool mainDevice = IsMainDevice();
            bool showNormal = chartState.GetMaskFlags()[0];
            bool showMaximum = chartState.GetMaskFlags()[3];
            bool showPeak = chartState.GetMaskFlags()[2];
            bool showAverage = chartState.GetMaskFlags()[4];
            bool showMinimum = chartState.GetMaskFlags()[1];
            SignalProfile merged = null;
            if (!replay & showAverage)
            {
                if (mainDevice)
                {
                    store.UpdateMergedTrace(null, live, false);
                }
                else
                {
                    merged = store.MaxTrace(0, lastIndex);
                }
            }
            bool[] shown = new bool[] { showNormal, showMinimum, showPeak, showMaximum, showAverage };
            ushort length = stored != null ? stored.GetLength() : live.GetLength();
            double start = stored != null ? stored.GetStart() : live.GetStart();
            double step = stored != null ? stored.GetStep() : live.GetStep();
            double end = stored != null ? stored.GetEnd() : live.GetEnd();
            SignalProfile[] traces = new SignalProfile[5];
            for (int mode = 0; mode < 5; mode++)
            {
                if (shown[mode])
                {
                    traces[mode] = new SignalProfile(start, step, length);
                }
            }
            SignalProfile[] reduced = new SignalProfile[5];
            SignalProfile[] selected = new SignalProfile[5];
            bool reducing = false;
            int factor = 1;
            int[] phase = new int[5];
            double[] highs = new double[5];
            double[] lows = new double[5];
            if (stored != null || live != null)
            {
                reducing = length > 1500;
                if (reducing)
                {
                    PrepareReduction(length, start, end, shown, reduced, highs, lows, out factor);
                }
            }
            ushort sampleCount = stored != null ? stored.GetLength() : live.GetValidPointCount();
            uint depth = chartState.GetVersion();
            ushort normalPosition = 0;
            ushort maximumPosition = 0;
            ushort peakPosition = 0;
            ushort minimumPosition = 0;
            ushort averagePosition = 0;
            for (ushort point = 0; point < sampleCount; point++)
            {
                bool fromLive = false;
                double level = ReadLevel(stored, live, point, out fromLive);
                if (showNormal)
                {
                    StoreSample(traces[0], reducing, point, factor, level, phase, TraceData.Mode.NORMAL, reduced, highs, lows, ref normalPosition);
                }
                double high = level;
                double low = level;
                double mean = level;
                if (fromLive && store.GetCount() > 0 || !fromLive && store.GetCount() > 1 && lastIndex > 0)
                {
                    if (showMaximum | showPeak | showMinimum)
                    {
                        ComputeHistory(fromLive, lastIndex, depth, store, point, ref high, ref low, ref mean);
                    }
                }
                if (showMinimum)
                {
                    StoreSample(traces[1], reducing, point, factor, mean, phase, TraceData.Mode.MINIMUM, reduced, highs, lows, ref minimumPosition);
                }
                if (showMaximum)
                {
                    StoreSample(traces[3], reducing, point, factor, low, phase, TraceData.Mode.MAXIMUM, reduced, highs, lows, ref maximumPosition);
                }
                if (showPeak)
                {
                    StoreSample(traces[2], reducing, point, factor, high, phase, TraceData.Mode.PEAK, reduced, highs, lows, ref peakPosition);
                }
                if (showAverage)
                {
                    SignalProfile mergedSource = !mainDevice ? merged : store?.GetMergedTrace();
                    if (mergedSource != null)
                    {
                        double mergedLevel = mergedSource.GetLevelCorrected(point, null, false);
                        StoreSample(traces[4], reducing, point, factor, mergedLevel, phase, TraceData.Mode.AVERAGE, reduced, highs, lows, ref averagePosition);
                    }
                }
            }
            SignalProfile result = null;
            for (int mode = 0; mode < 5; mode++)
            {
                if (shown[mode])
                {
                    PickTrace((TraceData.Mode)mode, reduced, selected, traces);
                    // Stops at the first enabled mode with points, checked in the order normal,
                    // minimum, peak, maximum, average.
                    if (selected[mode] != null && selected[mode].GetLength() > 0)
                    {
                        result = selected[mode];
                        break;
                    }
                }
            }
            StateHolder state = new StateHolder();
            for (ushort i = 0; i < result.GetLength(); i++)
            {
                double frequency = result.GetPosition(i);
                float value = result.GetValueAt(i);
                state.GetState().AddPoint(frequency, value);
            }
            PublishFrame(null, null, null, null, null, null, state);
        }
        catch (Exception ex)
        {
            PostMessage(ObfuscatedStringCache.GetString(667322263) + ex.ToString());
            success = false;
        }
        return success;
    }

    /// <summary>
    /// Computes one trace for a single mode picked by fixed priority (minimum, peak, normal,
    /// average, maximum) and stores its total power in ChartState as the pending level; nothing is
    /// published. Average here always comes from MaxTrace, never from the store's merged trace.
    /// </summary>
    private bool DrawLevelTrace(TraceSet store, bool replay, ushort index)
    {
        bool success = true;
        try
        {
            SignalProfile stored;
            EventLog live;
            ushort lastIndex;
            if (!SelectSources(store, index, out stored, out live, out lastIndex, out _))
            {
                return false;
            }
            bool[] flags = chartState.GetMaskFlags();
            bool useNormal = false;
            bool useMaximum = false;
            bool usePeak = false;
            bool useAverage = false;
            bool useMinimum = false;
            if (flags[1])
            {
                useMinimum = true;
            }
            else if (flags[2])
            {
                usePeak = true;
            }
            else if (flags[0])
            {
                useNormal = true;
            }
            else if (flags[4])
            {
                useAverage = true;
            }
            else if (flags[3])
            {
                useMaximum = true;
            }
            SignalProfile merged = null;
            if (useAverage)
            {
                merged = store.MaxTrace(0, lastIndex);
            }
            ushort length = stored != null ? stored.GetLength() : live.GetLength();
            double start = stored != null ? stored.GetStart() : live.GetStart();
            double step = stored != null ? stored.GetStep() : live.GetStep();
            SignalProfile result = new SignalProfile(start, step, length);
            // offset is always 0 in this method and is only added to each sample.
            double offset = 0;
            ushort sampleCount = 0;
            if (stored != null)
            {
                sampleCount = stored.GetLength();
            }
            else
            {
                sampleCount = live.GetValidPointCount();
            }
            uint depth = chartState.GetVersion();
            for (ushort point = 0; point < sampleCount; point++)
            {
                bool fromLive = false;
                double level = ReadLevel(stored, live, point, out fromLive);
                if (useNormal)
                {
                    result.SetSample(point, (float)(level + offset));
                }
                double high = level;
                double low = level;
                double mean = level;
                if (fromLive && store.GetCount() > 0 || !fromLive && store.GetCount() > 1 && lastIndex > 0)
                {
                    if (useMaximum | usePeak | useMinimum)
                    {
                        ComputeHistory(fromLive, lastIndex, depth, store, point, ref high, ref low, ref mean);
                    }
                }
                if (useMinimum)
                {
                    result.SetSample(point, (float)(mean + offset));
                }
                if (useMaximum)
                {
                    result.SetSample(point, (float)(low + offset));
                }
                if (usePeak)
                {
                    result.SetSample(point, (float)(high + offset));
                }
                if (useAverage)
                {
                    SignalProfile mergedSource = merged;
                    if (mergedSource != null)
                    {
                        double value = mergedSource.GetLevelCorrected(point, null, false) + offset;
                        result.SetSample(point, (float)value);
                    }
                }
            }
            // -140 is kept only when the result has no points; result itself is never null here.
            float totalPower = -140f;
            if (result != null && result.GetLength() > 0)
            {
                totalPower = (float)result.GetTotalPower();
            }
            chartState.SetPendingLevel(totalPower);
            // ChartState errors collected during this draw are relayed as one message.
            if (!chartState.IsErrorLogEmpty())
            {
                PostMessage(ObfuscatedStringCache.GetString(667322334) + chartState.TakeErrorLog());
            }
        }
        catch (Exception ex)
        {
            PostMessage(ObfuscatedStringCache.GetString(667322375) + ex.ToString());
            success = false;
        }
        return success;
    }

    /// <summary>
    /// Works like DrawLevelTrace but for the requested mode. If that mode is not enabled it falls
    /// back by the same priority, and if no mode is enabled the result keeps its initial values.
    /// The trace is published together with, when withImage is set and the view is highlighted, a
    /// detector image rendered without a trace.
    /// </summary>
    private bool DrawDetailTrace(TraceSet store, ushort index, TraceData.Mode mode, bool withImage)
    {
        bool success = true;
        try
        {
            SignalProfile stored;
            EventLog live;
            ushort lastIndex;
            if (!SelectSources(store, index, out stored, out live, out lastIndex, out _))
            {
                return false;
            }
            bool[] flags = chartState.GetMaskFlags();
            bool useNormal = flags[0] && mode == TraceData.Mode.NORMAL;
            bool useMaximum = flags[3] && mode == TraceData.Mode.MAXIMUM;
            bool usePeak = flags[2] && mode == TraceData.Mode.PEAK;
            bool useAverage = flags[4] && mode == TraceData.Mode.AVERAGE;
            bool useMinimum = flags[1] && mode == TraceData.Mode.MINIMUM;
            if (!useNormal && !useMaximum && !usePeak && !useAverage && !useMinimum)
            {
                if (flags[1])
                {
                    useMinimum = true;
                }
                else if (flags[2])
                {
                    usePeak = true;
                }
                else if (flags[0])
                {
                    useNormal = true;
                }
                else if (flags[4])
                {
                    useAverage = true;
                }
                else if (flags[3])
                {
                    useMaximum = true;
                }
            }
            SignalProfile merged = null;
            if (useAverage)
            {
                merged = store.MaxTrace(0, lastIndex);
            }
            ushort length = stored != null ? stored.GetLength() : live.GetLength();
            double start = stored != null ? stored.GetStart() : live.GetStart();
            double step = stored != null ? stored.GetStep() : live.GetStep();
            SignalProfile result = new SignalProfile(start, step, length);
            double offset = 0;
            ushort sampleCount = 0;
            if (stored != null)
            {
                sampleCount = stored.GetLength();
            }
            else
            {
                sampleCount = live.GetValidPointCount();
            }
            uint depth = chartState.GetVersion();
            for (ushort point = 0; point < sampleCount; point++)
            {
                bool fromLive = false;
                double level = ReadLevel(stored, live, point, out fromLive);
                if (useNormal)
                {
                    result.SetSample(point, (float)(level + offset));
                }
                double high = level;
                double low = level;
                double mean = level;
                if (fromLive && store.GetCount() > 0 || !fromLive && store.GetCount() > 1 && lastIndex > 0)
                {
                    if (useMaximum | usePeak | useMinimum)
                    {
                        ComputeHistory(fromLive, lastIndex, depth, store, point, ref high, ref low, ref mean);
                    }
                }
                if (useMinimum)
                {
                    result.SetSample(point, (float)(mean + offset));
                }
                if (useMaximum)
                {
                    result.SetSample(point, (float)(low + offset));
                }
                if (usePeak)
                {
                    result.SetSample(point, (float)(high + offset));
                }
                if (useAverage)
                {
                    SignalProfile mergedSource = merged;
                    if (mergedSource != null)
                    {
                        double value = mergedSource.GetLevelCorrected(point, null, false) + offset;
                        result.SetSample(point, (float)value);
                    }
                }
            }
            Bitmap image = null;
            if (withImage && chartState.GetIsHighlighted())
            {
                double[] trackValues = null;
                if (chartState.AnyTrackEnabled())
                {
                    trackValues = chartState.GetEnabledTrackValues();
                }
                image = RenderSpectrumImage(null, trackValues, false, false, true);
            }
            PublishFrame(null, null, null, image, result, null, null);
        }
        catch (Exception ex)
        {
            PostMessage(ObfuscatedStringCache.GetString(667322375) + ex.ToString());
            success = false;
        }
        return success;
    }

    /// <summary>
    /// Turns a Wi-Fi sweep of at most 59 points into bars and text lines. Each channel's level
    /// becomes its maximum over itself and up to depth earlier sweeps. Its centre and width come
    /// from the table for the current band variant, and WifiChannels groups the recorded levels
    /// into 40, 80 and 160 wide entries whose peak levels give the wider bars. Four bar lists and
    /// four text lists go to ChartState.SetSectors in matching order.
    /// </summary>
    private bool DrawChannelLevels(TraceSet store, ushort index, bool startup)
    {
        bool success = true;
        try
        {
            SignalProfile stored;
            EventLog live;
            ushort lastIndex;
            if (!SelectSources(store, index, out stored, out live, out lastIndex, out _))
            {
                return false;
            }
            double offset = 0;
            ushort channelCount = 0;
            if (stored != null)
            {
                channelCount = stored.GetLength();
            }
            else
            {
                channelCount = live.GetValidPointCount();
            }
            // Sweeps longer than 59 points return false before anything is cleared or built.
            if (channelCount > 59)
            {
                return false;
            }
            uint depth = chartState.GetVersion();
            // Depth is ten times the version value, capped at MaxTracePoints: version 3 gives 30,
            // and version 20 gives 200, which is capped to 100.
            depth *= 10;
            if (depth > MaxTracePoints)
            {
                depth = MaxTracePoints;
            }
            // Running indexes into the 40, 80 and 160 tables; each advances when its group adds an
            // entry.
            ushort index40 = 0;
            ushort index80 = 0;
            ushort index160 = 0;
            // Clears levels recorded by the previous call, so grouping starts fresh for this
            // sweep.
            WifiChannels.ClearRecorded();
            List<string> channelTexts = new List<string>();
            List<string> texts40 = new List<string>();
            List<string> texts80 = new List<string>();
            List<string> texts160 = new List<string>();
            List<RawRectangleF> bars = new List<RawRectangleF>();
            List<RawRectangleF> bars40 = new List<RawRectangleF>();
            List<RawRectangleF> bars80 = new List<RawRectangleF>();
            List<RawRectangleF> bars160 = new List<RawRectangleF>();
            for (ushort channel = 0; channel < channelCount; channel++)
            {
                bool fromLive = false;
                double level = ReadLevel(stored, live, channel, out fromLive);
                if (fromLive && store.GetCount() > 0 || !fromLive && store.GetCount() > 1 && lastIndex > 0)
                {
                    double low = 0;
                    double mean = 0;
                    // level is passed in as the high value, so it comes back as the maximum of
                    // itself and the history window.
                    ComputeHistory(fromLive, lastIndex, depth, store, channel, ref level, ref low, ref mean);
                }
                double frequency = 0;
                double width = 0;
                // The band variant fixes the frequency table and bar width: 20 for the extended,
                // thirteen and twenty-eight variants, and 5 otherwise.
                if (chartState.IsExtendedRange())
                {
                    frequency = WifiChannels.GetChannelInfo6Ghz(channel).CenterMhz;
                    width = 20;
                }
                else if (chartState.IsVariantThirteen())
                {
                    frequency = WifiChannels.GetChannelInfo5Low(channel).CenterMhz;
                    width = 20;
                }
                else if (chartState.IsVariantTwentyEight())
                {
                    frequency = WifiChannels.GetFrequency5Ghz(channel);
                    width = 20;
                }
                else
                {
                    frequency = WifiChannels.GetChannelInfo24(channel).CenterMhz;
                    width = 5;
                }
                double displayed = level + offset;
                // Every channel gets a bar, even where no text is listed for it.
                bars.Add(BuildBar(frequency, width, displayed));
                // Startup forces the channel texts on and the wider groupings off.
                bool listChannels = chartState.GetFlags()[0] | startup;
                bool list40 = chartState.GetFlags()[1] && !startup;
                bool list80 = chartState.GetFlags()[2] && !startup;
                bool list160 = chartState.GetFlags()[3] && !startup;
                if (chartState.IsExtendedRange())
                {
                    if (channel < 59)
                    {
                        if (listChannels)
                        {
                            AddChannelText(channelTexts, WifiChannels.GetChannelInfo6Ghz(channel).Channel.ToString(), displayed, WifiChannels.GetChannelInfo6Ghz(channel).CenterMhz, startup);
                        }
                        // Each channel's level is recorded before the group tests below run.
                        WifiChannels.RecordLevel(level);
                        // When IsOddChannel holds, a 40-wide entry is added: its centre comes from
                        // GetChannelInfo6Ghz80 at index40, its level from GetPeakLevel with the
                        // blue kind, and then index40 advances. The 80 and 160 entries follow the
                        // same pattern with their own tests, tables and colours.
                        if (list40 && WifiChannels.IsOddChannel(channel))
                        {
                            double center = WifiChannels.GetChannelInfo6Ghz80(index40).CenterMhz;
                            double peak = WifiChannels.GetPeakLevel(WifiChannels.PeakKind.PEAK_COL_BLUE);
                            peak += offset;
                            bars40.Add(BuildBar(center, 40, peak));
                            AddChannelText(texts40, WifiChannels.GetChannelInfo6Ghz80(index40).Channel.ToString(), peak, center, false);
                            index40++;
                        }
                        if (list80 && WifiChannels.IsValid40MhzEnd(channel))
                        {
                            double center = WifiChannels.GetChannelInfo6Ghz160(index80).CenterMhz;
                            double peak = WifiChannels.GetPeakLevel(WifiChannels.PeakKind.PEAK_COL_CYAN);
                            peak += offset;
                            bars80.Add(BuildBar(center, 80, peak));
                            AddChannelText(texts80, WifiChannels.GetChannelInfo6Ghz160(index80).Channel.ToString(), peak, center, false);
                            index80++;
                        }
                        if (list160 && WifiChannels.IsValid80MhzEnd(channel))
                        {
                            double center = WifiChannels.GetChannelInfo6Ghz320(index160).CenterMhz;
                            double peak = WifiChannels.GetPeakLevel(WifiChannels.PeakKind.PEAK_COL_GREEN);
                            peak += offset;
                            bars160.Add(BuildBar(center, 160, peak));
                            AddChannelText(texts160, WifiChannels.GetChannelInfo6Ghz320(index160).Channel.ToString(), peak, center, false);
                            index160++;
                        }
                    }
                }
                else if (channel < 28)
                {
                    // Outside the extended range only the first 28 channels get text; later ones
                    // keep just their bar. The thirteen variant lists every channel text
                    // regardless of the flags and records nothing for grouping.
                    if (chartState.IsVariantThirteen())
                    {
                        AddChannelText(channelTexts, WifiChannels.GetChannelInfo5Low(channel).Channel.ToString(), displayed, frequency, startup);
                    }
                    else if (chartState.IsVariantTwentyEight())
                    {
                        if (listChannels)
                        {
                            AddChannelText(channelTexts, WifiChannels.GetChannelInfo5Full(channel).Channel.ToString(), displayed, WifiChannels.GetChannelInfo5Full(channel).CenterMhz, startup);
                        }
                        // Only channels for which IsReservedChannel holds are recorded and can add
                        // 40, 80 or 160 entries.
                        if (WifiChannels.IsReservedChannel(channel))
                        {
                            WifiChannels.RecordLevel(level);
                            if (list40 && WifiChannels.IsEvenChannel(channel))
                            {
                                double center = WifiChannels.GetFrequency5Ghz40(index40);
                                double peak = WifiChannels.GetPeakLevel(WifiChannels.PeakKind.PEAK_COL_BLUE);
                                peak += offset;
                                bars40.Add(BuildBar(center, 40, peak));
                                AddChannelText(texts40, WifiChannels.GetChannelInfo5Ghz40(index40).Channel.ToString(), peak, WifiChannels.GetChannelInfo5Ghz40(index40).CenterMhz, false);
                                index40++;
                            }
                            if (list80 && WifiChannels.IsValid40MhzStart(channel))
                            {
                                double center = WifiChannels.GetFrequency5Ghz80(index80);
                                double peak = WifiChannels.GetPeakLevel(WifiChannels.PeakKind.PEAK_COL_CYAN);
                                peak += offset;
                                bars80.Add(BuildBar(center, 80, peak));
                                AddChannelText(texts80, WifiChannels.GetChannelInfo5Ghz80(index80).Channel.ToString(), peak, WifiChannels.GetChannelInfo5Ghz80(index80).CenterMhz, false);
                                index80++;
                            }
                            if (list160 && WifiChannels.IsValid80MhzStart(channel))
                            {
                                double center = WifiChannels.GetFrequency5Ghz160(index160);
                                double peak = WifiChannels.GetPeakLevel(WifiChannels.PeakKind.PEAK_COL_GREEN);
                                peak += offset;
                                bars160.Add(BuildBar(center, 160, peak));
                                AddChannelText(texts160, WifiChannels.GetChannelInfo5Ghz160(index160).Channel.ToString(), peak, WifiChannels.GetChannelInfo5Ghz160(index160).CenterMhz, false);
                                index160++;
                            }
                        }
                    }
                    else
                    {
                        // The default band numbers channels from 1, so point 0 is labelled "1".
                        int label = channel + 1;
                        AddChannelText(channelTexts, label.ToString(), displayed, frequency, startup);
                    }
                }
            }
            List<RawRectangleF>[] sectors = new List<RawRectangleF>[4];
            sectors[0] = bars;
            sectors[1] = bars40;
            sectors[2] = bars80;
            sectors[3] = bars160;
            // Index 0 holds single channels and 1 to 3 the 40, 80 and 160 groupings, for bars and
            // texts alike.
            chartState.SetSectors(sectors, new List<string>[] { channelTexts, texts40, texts80, texts160 });
            if (!chartState.IsErrorLogEmpty())
            {
                PostMessage(ObfuscatedStringCache.GetString(667322334) + chartState.TakeErrorLog());
            }
        }
        catch (Exception ex)
        {
            PostMessage(ObfuscatedStringCache.GetString(667322411) + ex.ToString());
            success = false;
        }
        return success;
    }

    /// <summary>
    /// Publishes a trace whose sample for each channel is the maximum of the current level and up
    /// to depth earlier sweeps. It uses the same 59-point limit and depth rule as
    /// DrawChannelLevels. It clears WifiChannels' recorded levels but records none itself.
    /// </summary>
    private bool DrawWifiTrace(TraceSet store, ushort index)
    {
        bool success = true;
        try
        {
            SignalProfile stored;
            EventLog live;
            ushort lastIndex;
            if (!SelectSources(store, index, out stored, out live, out lastIndex, out _))
            {
                return false;
            }
            double offset = 0;
            ushort channelCount = 0;
            if (stored != null)
            {
                channelCount = stored.GetLength();
            }
            else
            {
                channelCount = live.GetValidPointCount();
            }
            if (channelCount > 59)
            {
                return false;
            }
            uint depth = chartState.GetVersion();
            depth *= 10;
            if (depth > MaxTracePoints)
            {
                depth = MaxTracePoints;
            }
            WifiChannels.ClearRecorded();
            ushort length = stored != null ? stored.GetLength() : live.GetLength();
            double start = stored != null ? stored.GetStart() : live.GetStart();
            double step = stored != null ? stored.GetStep() : live.GetStep();
            SignalProfile result = new SignalProfile(start, step, length);
            for (ushort channel = 0; channel < channelCount; channel++)
            {
                bool fromLive = false;
                double level = ReadLevel(stored, live, channel, out fromLive);
                if (fromLive && store.GetCount() > 0 || !fromLive && store.GetCount() > 1 && lastIndex > 0)
                {
                    double low = 0;
                    double mean = 0;
                    ComputeHistory(fromLive, lastIndex, depth, store, channel, ref level, ref low, ref mean);
                }
                double value = level + offset;
                result.SetSample(channel, (float)value);
            }
            PublishFrame(null, null, null, null, result, null, null);
        }
        catch (Exception ex)
        {
            PostMessage(ObfuscatedStringCache.GetString(667322452) + ex.ToString());
            success = false;
        }
        return success;
    }

    /// <summary>
    /// Fills a PageLayout with up to GetCapacity traces, walking backwards from index, and hands it
    /// to ChartState. The main device layout always starts at the newest trace; otherwise the
    /// caller's index is the start and AddBlankRow() runs before each trace. A null trace is skipped but
    /// still uses up one slot. Returns false only for an empty store.
    /// </summary>
    private bool DrawSummaryPage(TraceSet store, ushort index)
    {
        chartState.CommitPending();
        PageLayout layout;
        ushort count;
        int remaining;
        bool mainDevice;
        SignalProfile trace;
        bool success = true;
        count = store.GetCount();
        if (count == 0)
        {
            return false;
        }
        layout = new PageLayout(chartState.GetCapacity());
        layout.SetLevelWindow(chartState.GetFloor(), chartState.GetCeiling());
        mainDevice = IsMainDevice();
        if (mainDevice)
        {
            index = (ushort)(count - 1);
        }
        // Takes min(capacity, count, index + 1) steps: with capacity 50 and 8 traces on the main
        // device layout, it reads indexes 7 down to 0, and it never steps below index 0.
        remaining = Math.Min(Math.Min(chartState.GetCapacity(), count), index + 1);
        while (remaining > 0)
        {
            trace = store.GetTrace(index);
            if (!mainDevice)
            {
                layout.AddBlankRow();
            }
            if (trace != null)
            {
                layout.AddTrace(trace, false, chartState.GetRatio());
            }
            remaining--;
            index--;
        }
        layout.EndPage();
        chartState.SetSummary(layout);
        if (!chartState.IsErrorLogEmpty())
        {
            PostMessage(ObfuscatedStringCache.GetString(667322334) + chartState.TakeErrorLog());
        }
        return success;
    }

    /// <summary>
    /// Every publish goes through ChartState.ApplyFrame. Errors ChartState logged meanwhile are
    /// taken and posted as one message.
    /// </summary>
    private void PublishFrame(ActiveSource frame, MapSurface markers, MapSurface paths, Bitmap image, SignalProfile trace, List<LabelPainter> labels, StateHolder detector)
    {
        chartState.ApplyFrame(frame, markers, paths, image, trace, labels, detector);
        if (!chartState.IsErrorLogEmpty())
        {
            PostMessage(ObfuscatedStringCache.GetString(667322334) + chartState.TakeErrorLog());
        }
    }

    /// <summary>
    /// Commits ChartState's settings and pending changes, then picks the sources for a draw. The
    /// main device layout takes the live sweep and treats the whole store as history. Otherwise
    /// index marks the newest trace and no live sweep is used: index 4 gives count 5 and lastIndex
    /// 4. stored is the trace at lastIndex. A true result means a source exists and there is at
    /// least one point or trace to read.
    /// </summary>
    private bool SelectSources(TraceSet store, ushort index, out SignalProfile stored, out EventLog live, out ushort lastIndex, out ushort count)
    {
        chartState.CommitSettings();
        chartState.CommitPending();
        lastIndex = 0;
        bool mainDevice = IsMainDevice();
        live = mainDevice ? TakeLiveSource() : null;
        count = store.GetCount();
        if (!mainDevice)
        {
            // index 65535 wraps count to 0, which leaves no stored trace.
            count = (ushort)(index + 1);
        }
        stored = null;
        if (count > 0)
        {
            lastIndex = (ushort)(count - 1);
            stored = store.GetTrace(lastIndex);
        }
        return (live != null || stored != null) && (count > 0 || live != null && live.GetValidPointCount() > 0);
    }

    /// <summary>
    /// Folds one point of recent stored traces into high, low and mean, starting from the caller's
    /// values, which already hold the current level. For a live point the window ends at lastIndex;
    /// for a stored point it ends one earlier, since that trace is the current level. The window
    /// starts at last + 2 - depth: with last 9 and depth 5 it reads traces 6 to 9, and the mean
    /// divides by 5 samples, the current one included. A start below 0 or past last, as with depth
    /// 0 or depth above last + 2, widens the window to trace 0. Null traces are skipped and not
    /// counted.
    /// </summary>
    private void ComputeHistory(bool fromLive, ushort lastIndex, uint depth, TraceSet store, ushort point, ref double high, ref double low, ref double mean)
    {
        double level;
        int samples = 1;
        int first;
        ushort position;
        ushort last = (ushort)(fromLive ? lastIndex : lastIndex - 1);
        first = (int)(last + 2 - depth);
        if (first < 0 || first > last)
        {
            first = 0;
        }
        for (position = (ushort)first; position <= last; position++)
        {
            SignalProfile trace = store.GetTrace(position);
            if (trace != null)
            {
                level = trace.GetLevelCorrected(point, null, false);
                samples++;
                mean = mean + level;
                if (low > level)
                {
                    low = level;
                }
                if (high < level)
                {
                    high = level;
                }
            }
        }
        if (samples > 1)
        {
            mean = mean / samples;
        }
    }

    /// <summary>
    /// Always writes the full-resolution sample; with reduction on, it also feeds the reduced
    /// accumulator for this mode.
    /// </summary>
    private void StoreSample(SignalProfile trace, bool reducing, ushort point, int factor, double level, int[] phase, TraceData.Mode mode, SignalProfile[] reduced, double[] highs, double[] lows, ref ushort position)
    {
        trace.SetSample(point, (float)level);
        if (reducing)
        {
            ReduceSample(point, factor, level, phase, mode, reduced, highs, lows, ref position);
        }
    }

    /// <summary>
    /// With a live count of 300 and a stored trace of 1000 points, points 0 to 299 come from the
    /// live sweep and 300 to 999 from the stored trace. With neither source the level is 0.
    /// </summary>
    private double ReadLevel(SignalProfile stored, EventLog live, ushort point, out bool fromLive)
    {
        double level = 0;
        fromLive = false;
        if (live != null && point < live.GetValidPointCount())
        {
            fromLive = true;
            level = live.GetLevelCorrected(point, null, false);
        }
        else
        {
            if (stored != null)
            {
                level = stored.GetLevelCorrected(point, null, false);
            }
        }
        return level;
    }

    /// <summary>
    /// Sizes one reduced trace per enabled mode over the same start-to-end span and resets its
    /// running high to -140 and low to 50. For 6000 points the factor is 5, which gives 1200 points
    /// spaced (end - start)/1199 apart.
    /// </summary>
    private void PrepareReduction(int length, double start, double end, bool[] shown, SignalProfile[] reduced, double[] highs, double[] lows, out int factor)
    {
        factor = GetReductionFactor(length);
        ushort reducedLength = (ushort)(length / factor);
        double step = (end - start) / (reducedLength - 1);
        for (int mode = 0; mode < 5; mode++)
        {
            if (shown[mode])
            {
                reduced[mode] = new SignalProfile(start, step, reducedLength);
                highs[mode] = -140;
                lows[mode] = 50;
            }
        }
    }

    /// <summary>
    /// Rounds length/1200 but never returns less than 2. 1600 gives 1.33, rounded to 1 and raised
    /// to 2; 6000 gives 5; 3000 gives exactly 2.5, which Math.Round takes to the even value 2.
    /// </summary>
    private int GetReductionFactor(int length)
    {
        int factor = Math.Max(2, (int)Math.Round(length / 1200f));
        return factor;
    }

    /// <summary>
    /// Prefers the reduced trace when one was built with points, otherwise the full one. For a mode
    /// with neither, selected gets null.
    /// </summary>
    private void PickTrace(TraceData.Mode mode, SignalProfile[] reduced, SignalProfile[] selected, SignalProfile[] traces)
    {
        int index = (int)mode;
        selected[index] = reduced[index] != null && reduced[index].GetLength() > 0 ? reduced[index] : traces[index];
    }

    /// <summary>
    /// Passes this mode's own phase, reduced trace, high and low by reference, so each mode
    /// accumulates on its own. An error is posted and that sample is skipped.
    /// </summary>
    private void ReduceSample(ushort point, int factor, double level, int[] phase, TraceData.Mode mode, SignalProfile[] reduced, double[] highs, double[] lows, ref ushort position)
    {
        try
        {
            AccumulateReduced(point, factor, level, ref phase[(int)mode], ref reduced[(int)mode], ref highs[(int)mode], ref lows[(int)mode], ref position);
        }
        catch (Exception ex)
        {
            PostMessage(ObfuscatedStringCache.GetString(667322586) + ex.ToString());
        }
    }

    /// <summary>
    /// Tracks the highest and lowest level since the last write. At every point that is a positive
    /// multiple of factor it writes one value, the low first and the high the next time, and resets
    /// only the value it wrote. With factor 2 and levels 5, 9, 3, 7, 1 at points 0 to 4, point 2
    /// writes the low 3 and point 4 writes the high 9, kept since point 0. At most floor((length -
    /// 1)/factor) values are written, which never exceeds the reduced length.
    /// </summary>
    private void AccumulateReduced(ushort point, int factor, double level, ref int phase, ref SignalProfile reduced, ref double high, ref double low, ref ushort position)
    {
        try
        {
            if (factor <= 0)
            {
                PostMessage(ObfuscatedStringCache.GetString(667322662));
            }
            else
            {
                if (high < level)
                {
                    high = level;
                }
                if (low > level)
                {
                    low = level;
                }
                if (point > 0 && point % factor == 0)
                {
                    // A reduced trace already at 65535 points gets a message and no write.
                    if (reduced.GetLength() >= 65535)
                    {
                        PostMessage(ObfuscatedStringCache.GetString(667322706));
                    }
                    else
                    {
                        if (phase == 0)
                        {
                            reduced.SetSample(position, (float)low);
                            low = 50;
                            phase++;
                        }
                        else
                        {
                            reduced.SetSample(position, (float)high);
                            high = -140;
                            phase = 0;
                        }
                        position++;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            PostMessage(ObfuscatedStringCache.GetString(667322770) + ex.ToString());
        }
    }

    /// <summary>
    /// Returns null unless the view is highlighted and the store holds traces. Waterfall mode
    /// renders history rows. Otherwise an image is made only for replay draws or when tracks are
    /// shown, from the merged trace while frozen and the normal trace otherwise. Replay is passed
    /// on as RenderSpectrumImage's waterfall flag, so live refreshes scroll the cached canvas.
    /// </summary>
    private Bitmap BuildBitmap(TraceSet store, SignalProfile[] traces, bool waterfall, bool replay, bool withTracks, ushort index)
    {
        Bitmap image = null;
        if (!chartState.GetIsHighlighted() || store.GetCount() == 0)
        {
            return null;
        }
        double[] trackValues = null;
        if (waterfall)
        {
            if (withTracks)
            {
                trackValues = chartState.GetEnabledTrackValues();
            }
            image = RenderWaterfallImage(store, trackValues, index);
        }
        else
        {
            // TakePendingClear runs only when withTracks holds and no track is enabled, so a
            // pending clear yields one more image.
            bool showTracks = withTracks && (chartState.AnyTrackEnabled() || chartState.TakePendingClear());
            if (replay | showTracks)
            {
                SignalProfile trace = chartState.GetIsFrozen() ? traces[4] : traces[0];
                if (withTracks)
                {
                    trackValues = chartState.GetEnabledTrackValues();
                }
                image = RenderSpectrumImage(trace, trackValues, replay, showTracks, false);
            }
        }
        return image;
    }

    /// <summary>
    /// Keeps one cached canvas and returns a clone of it, so the plotter draws without touching the
    /// cache until StoreCanvas. The cache is rebuilt at the requested width and GetMinLevel height
    /// when it is missing or, unless keepSize, when its width differs. If creation throws, the
    /// error is posted and null returned; callers test for that through GetCanvas.
    /// </summary>
    private Bitmap GetCanvasCopy(int width, bool keepSize)
    {
        try
        {
            if (canvasCache == null || (!keepSize && width != canvasCache.Width))
            {
                canvasCache?.Dispose();
                canvasCache = new Bitmap(width, chartState.GetMinLevel());
            }
        }
        catch (Exception ex)
        {
            PostMessage(ObfuscatedStringCache.GetString(667322834) + ex.ToString());
            canvasCache = null;
        }
        return (Bitmap)canvasCache?.Clone();
    }

    /// <summary>
    /// Replaces the cache with a clone of canvas, so the plotter may dispose of or change its own
    /// copy. A null canvas just empties the cache, and a failing clone leaves it empty.
    /// </summary>
    private void StoreCanvas(Bitmap canvas)
    {
        try
        {
            canvasCache?.Dispose();
            canvasCache = null;
            if (canvas != null)
            {
                canvasCache = (Bitmap)canvas.Clone();
            }
        }
        catch
        {
            canvasCache = null;
        }
    }

    /// <summary>
    /// Draws one spectrum bitmap in one of three ways, tested in order. Waterfall computes the
    /// trace's levels, updates ChartState's default and min/max levels, shifts the canvas up,
    /// stores it for the next call and renders. Spectrum renders the trace over a copy of the cache
    /// without storing it. Detector renders no trace on a cache reused at whatever width it has,
    /// using ChartState's scale and extent. A trace with points is required unless detector is set;
    /// errors are posted and null returned.
    /// </summary>
    private Bitmap RenderSpectrumImage(SignalProfile trace, double[] trackValues, bool waterfall, bool spectrum, bool detector)
    {
        SpectrumPlotter plotter = null;
        Bitmap image = null;
        try
        {
            int height;
            float low, high;
            float ceiling = chartState.GetCeiling();
            float floor = chartState.GetFloor();
            float ratio = chartState.GetRatio();
            bool hidden = chartState.GetIsHidden();
            height = chartState.GetMaxLevel();
            if ((trace != null && trace.GetLength() > 0) | detector)
            {
                plotter = new SpectrumPlotter(chartState.GetBaseValue(), chartState.GetComputedExtent());
                if (waterfall)
                {
                    plotter.SetCanvas(GetCanvasCopy(trace.GetLength(), false));
                    if (plotter.GetCanvas() != null)
                    {
                        // Hidden starts from the stored default levels and lets UpdateBounds
                        // adjust them to the trace; otherwise the ceiling and floor are taken as
                        // they are.
                        if (hidden)
                        {
                            low = chartState.GetDefaultLowLevel();
                            high = chartState.GetDefaultHighLevel();
                            SpectrumPlotter.UpdateBounds(trace, ref low, ref high);
                        }
                        else
                        {
                            low = ceiling;
                            high = floor;
                        }
                        chartState.SetDefaultLowLevel(low);
                        chartState.SetDefaultHighLevel(high);
                        plotter.ComputeLevels(trace, low, high, ratio, chartState.GetFormat());
                        float minValue = chartState.GetMinValue();
                        float maxValue = chartState.GetMaxValue();
                        plotter.GetRange(hidden, ceiling, floor, ratio, ref minValue, ref maxValue);
                        chartState.SetMinValue(minValue);
                        chartState.SetMaxValue(maxValue);
                        plotter.ShiftCanvasUp(chartState.GetIsLocked(), minValue, maxValue);
                        // Stored before RenderSpectrum, so the next waterfall call continues from
                        // this shifted canvas.
                        StoreCanvas(plotter.GetCanvas());
                        image = plotter.RenderSpectrum(trace, trackValues, height, 0d, 0d);
                    }
                }
                else if (spectrum)
                {
                    plotter.SetCanvas(GetCanvasCopy(trace.GetLength(), false));
                    if (plotter.GetCanvas() != null)
                    {
                        image = plotter.RenderSpectrum(trace, trackValues, height, 0d, 0d);
                    }
                }
                else if (detector)
                {
                    plotter.SetCanvas(GetCanvasCopy(height, true));
                    if (plotter.GetCanvas() != null)
                    {
                        image = plotter.RenderSpectrum(null, trackValues, height, chartState.GetScale(), chartState.GetExtent());
                    }
                }
            }
            if (plotter != null && !plotter.HasNoErrors())
            {
                PostMessage(ObfuscatedStringCache.GetString(667322878) + plotter.TakeErrorLog());
            }
        }
        catch (Exception ex)
        {
            PostMessage(ObfuscatedStringCache.GetString(667322906) + ex.ToString());
        }
        return image;
    }

    /// <summary>
    /// Builds a full waterfall from history. While frozen, the series up to index is downsampled to
    /// at most GetMinLevel rows and index moves to its last row; otherwise the store is used as it
    /// is. Rows are collected newest first and drawn onto a copy of the cached canvas sized to the
    /// newest row. The canvas is then cached, and the low and high levels RenderWaterfall reports
    /// are kept as ChartState's defaults.
    /// </summary>
    private Bitmap RenderWaterfallImage(TraceSet store, double[] trackValues, ushort index)
    {
        SpectrumPlotter plotter = null;
        TraceSet source;
        SignalProfile[] rows;
        Bitmap image = null;
        try
        {
            plotter = new SpectrumPlotter(chartState.GetBaseValue(), chartState.GetComputedExtent());
            source = null;
            if (chartState.GetIsFrozen())
            {
                source = plotter.DownsampleSeries((ushort)(index + 1), store, (ushort)chartState.GetMinLevel());
                index = (ushort)(source.GetCount() - 1);
            }
            else
            {
                source = store;
            }
            bool mainDevice = IsMainDevice();
            ushort maxRows = (ushort)chartState.GetMinLevel();
            // For the main device layout the whole store counts; otherwise only traces 0 to index.
            // With 300 rows allowed and 120 traces available, 120 rows are collected.
            ushort available = !mainDevice ? (ushort)(index + 1) : store.GetCount();
            ushort rowCount = Math.Min(maxRows, available);
            rows = CollectWaterfallRows(source, rowCount, mainDevice ? (ushort)(source.GetCount() - 1) : index);
            if (rows != null && rows.Any(row => row != null && row.GetLength() > 0))
            {
                plotter.SetCanvas(GetCanvasCopy(rows[0].GetLength(), false));
                float low = chartState.GetDefaultLowLevel();
                float high = chartState.GetDefaultHighLevel();
                plotter.RenderWaterfall(rows, chartState.GetIsLocked(), chartState.GetIsHidden(), chartState.GetCeiling(), chartState.GetFloor(), chartState.GetRatio(), chartState.GetFormat(), out low, out high);
                chartState.SetDefaultLowLevel(low);
                chartState.SetDefaultHighLevel(high);
                StoreCanvas(plotter.GetCanvas());
                image = plotter.RenderSpectrum(null, trackValues, chartState.GetMaxLevel(), 0d, 0d);
            }
            else
            {
                PostMessage(ObfuscatedStringCache.GetString(667322945));
            }
            if (plotter != null && !plotter.HasNoErrors())
            {
                PostMessage(ObfuscatedStringCache.GetString(667322878) + plotter.TakeErrorLog());
            }
        }
        catch (Exception ex)
        {
            PostMessage(ObfuscatedStringCache.GetString(667322994) + ex.ToString());
        }
        return image;
    }

    /// <summary>
    /// Builds the marker overlay. Track 0 follows the overall peak of the displayed-mode trace; its
    /// frequency is written back as the track's scale and its marker is always added. Other enabled
    /// tracks keep their stored frequency and are added only when IsInRange accepts it and an enabled
    /// trace could be read there. Each marker records every enabled mode's level and y position,
    /// -140 and -1 for modes not read, copies the levels into its track, and gets a callout in
    /// DETECTOR mode. The level table follows when ready and not paused.
    /// </summary>
    private MapSurface BuildMarkerSurface(SignalProfile[] traces)
    {
        MapSurface surface = new MapSurface();
        surface.SetMarkers(null);
        surface.SetMarkers(new List<PlotTrace>());
        surface.SetFrequencies(null);
        surface.SetFrequencies(new List<double>());
        surface.SetLevels(null);
        surface.SetLevels(new List<float[]>());
        ushort track, mode;
        RawColor4 lineColor = ThemeColors.FromColor(Color.FromArgb(chartState.GetFirstIndex()));
        try
        {
            bool showText = chartState.GetIsEnabled() || chartState.GetIsVisible() || chartState.GetHasNames();
            TraceData.Mode displayed = GetDisplayedMode();
            List<RawRectangleF> placed = new List<RawRectangleF>();
            // Reset for each track and cloned for each marker, because the same arrays are reused
            // for the next track.
            float[] positions = new float[] { -1, -1, -1, -1, -1 };
            float[] values = new float[] { -140, -140, -140, -140, -140 };
            if (chartState.IsTrackEnabled(0))
            {
                double frequency = 0;
                float value = -140;
                float peakLevel = -140;
                SignalProfile peakTrace = traces[(int)displayed];
                if (peakTrace != null)
                {
                    frequency = peakTrace.GetOverallPeak();
                    surface.GetFrequencies().Add(frequency);
                    peakLevel = (float)Math.Round(peakTrace.InterpolateLevel(frequency), 2);
                    chartState.GetTracks()[0].SetScale(frequency);
                }
                TrackSettings.TrackMode trackMode = chartState.GetTracks()[0].GetMode();
                for (ushort i = 0; i < 5; i++)
                {
                    if (chartState.GetMaskFlags()[i])
                    {
                        SignalProfile trace = traces[i];
                        if (trace != null && trace.GetLength() > 1)
                        {
                            value = (float)trace.InterpolateLevel(frequency);
                            values[i] = value;
                            positions[i] = LevelToY(value);
                            chartState.GetTracks()[0].GetLevels()[i] = value;
                            chartState.GetTracks()[0].SetIsLocked(true);
                        }
                    }
                }
                string text = string.Empty;
                float x = FrequencyToX((float)frequency);
                if (showText)
                {
                    text = MapSurface.FormatMarkerText(0, chartState.GetIsVisible() ? peakLevel : float.NaN, chartState.GetFormat(), chartState.GetTrackName(0), chartState.GetIsEnabled(), frequency, trackMode);
                    if (trackMode == TrackSettings.TrackMode.NORMAL && !string.IsNullOrEmpty(text))
                    {
                        // The text sits 22 above the displayed mode's point and is left out when
                        // that would reach the top edge at 0 or above. Any earlier label is
                        // disposed of first.
                        float y = positions[(int)displayed] - 22;
                        surface.GetPeakText()?.Dispose();
                        surface.SetPeakText(null);
                        if (y > 0)
                        {
                            surface.SetPeakText(new TextLabel(chartState.GetMode(), text, x, y, PlotTrace.TextColor, true, false, -1, StartupMarker.HorizontalAlign.CENTER, StartupMarker.VerticalAlign.TOP, false, 0f, WordWrapping.NoWrap));
                        }
                    }
                }
                float[] positionCopy = (float[])positions.Clone();
                float[] valueCopy = (float[])values.Clone();
                PlotTrace marker = new PlotTrace(chartState.GetMode(), 0, text, positionCopy, x, 0f, trackMode);
                marker.SetVisible(true);
                marker.SetColor(lineColor);
                surface.GetMarkers().Add(marker);
                surface.GetLevels().Add(valueCopy);
                if (marker.GetMode() == TrackSettings.TrackMode.DETECTOR)
                {
                    marker.SetCallout(BuildCallout(marker, placed));
                }
            }
            for (track = 1; track < chartState.GetTracks().Count; track++)
            {
                if (chartState.IsTrackEnabled(track))
                {
                    chartState.GetTracks()[track].SetIsLocked(false);
                    double frequency = chartState.GetTrackValue(track);
                    surface.GetFrequencies().Add(frequency);
                    // IsInRange tests the frequency against a lower and an upper bound, both shifted by
                    // GetExtent.
                    if (MapSurface.IsInRange(frequency, chartState.GetBaseValue() + chartState.GetExtent(), chartState.GetComputedExtent() + chartState.GetExtent()))
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            values[i] = -140;
                            positions[i] = -1;
                        }
                        string text = string.Empty;
                        for (mode = 0; mode < 5; mode++)
                        {
                            if (chartState.GetMaskFlags()[mode])
                            {
                                SignalProfile trace = traces[mode];
                                if (trace != null && trace.GetLength() > 1)
                                {
                                    float level = (float)Math.Round(trace.InterpolateLevel(frequency), 2);
                                    values[mode] = level;
                                    positions[mode] = LevelToY(level);
                                    chartState.GetTracks()[track].GetLevels()[mode] = level;
                                    // The lock state ends as the last enabled mode set it: a later
                                    // mode with fewer than two points unlocks the track, and its
                                    // marker is then left out.
                                    chartState.GetTracks()[track].SetIsLocked(true);
                                    if (showText && (int)displayed == mode)
                                    {
                                        text = MapSurface.FormatMarkerText(track, chartState.GetIsVisible() ? level : float.NaN, chartState.GetFormat(), chartState.GetTrackName(track), chartState.GetIsEnabled(), frequency, chartState.GetTracks()[track].GetMode());
                                    }
                                }
                                else
                                {
                                    chartState.GetTracks()[track].SetIsLocked(false);
                                }
                            }
                        }
                        if (chartState.GetTracks()[track].GetIsLocked())
                        {
                            float x = FrequencyToX((float)frequency);
                            float[] positionCopy = (float[])positions.Clone();
                            float[] valueCopy = (float[])values.Clone();
                            PlotTrace marker = new PlotTrace(chartState.GetMode(), track, text, positionCopy, x, 0f, chartState.GetTracks()[track].GetMode());
                            marker.SetVisible(true);
                            marker.SetColor(lineColor);
                            surface.GetLevels().Add(valueCopy);
                            surface.GetMarkers().Add(marker);
                            if (marker.GetMode() == TrackSettings.TrackMode.DETECTOR)
                            {
                                marker.SetCallout(BuildCallout(marker, placed));
                            }
                        }
                    }
                    else
                    {
                        chartState.GetTracks()[track].SetIsLocked(false);
                    }
                }
            }
            if (chartState.GetIsReady() && !chartState.GetIsPaused())
            {
                BuildMarkerTable(surface);
            }
        }
        catch (Exception ex)
        {
            PostMessage(ObfuscatedStringCache.GetString(667323032) + ex.ToString());
        }
        return surface;
    }

    /// <summary>
    /// Places a DETECTOR label beside its marker line. It first tries 10 to the right of the line,
    /// at the label width plus 4, and starts on the left instead when that passes the right edge:
    /// with the line at 100 and width 56 the box is 110 to 170, or 30 to 90. FindFreeSpot then
    /// moves it clear of earlier callouts. The chosen spot is added to placed even on failure. On
    /// failure the marker becomes DISABLED and null is returned; otherwise the label is inset by 2
    /// in the spot, anchored at the spot edge nearer the line and 75% of the way down, and
    /// highlighted with the spot.
    /// </summary>
    private Callout BuildCallout(PlotTrace marker, List<RawRectangleF> placed)
    {
        Callout callout;
        RawRectangleF spot;
        float lineX, left, right;
        bool toRight;
        bool fits = false;
        lineX = marker.GetX();
        callout = new Callout(chartState.GetMode(), marker.GetText(), marker.GetTrack(), lineX, marker.GetColor(), chartState.GetTopOffset());
        toRight = true;
        left = lineX + 10;
        right = left + callout.GetLabel().GetWidth() + 4;
        if (right > chartState.GetRightOffset())
        {
            right = lineX - 10;
            left = right - callout.GetLabel().GetWidth() - 4;
            toRight = false;
        }
        float height;
        RawRectangleF area = new RawRectangleF(chartState.GetLeftOffset(), chartState.GetTopOffset(), chartState.GetRightOffset(), chartState.GetBottomOffset());
        RawRectangleF candidate = new RawRectangleF(left, callout.GetLabel().GetTop(), right, callout.GetLabel().GetBounds().Bottom + 2);
        spot = PlaceLabel(lineX, candidate, area, toRight, placed, ref fits);
        placed.Add(spot);
        if (!fits)
        {
            marker.SetMode(TrackSettings.TrackMode.DISABLED);
            return null;
        }
        callout.GetLabel().SetTop(spot.Top + 2);
        callout.GetLabel().SetLeft(spot.Left + 2);
        callout.SetAnchorX(spot.Left > lineX ? spot.Left : spot.Right);
        height = spot.Bottom - spot.Top;
        callout.SetAnchorY(spot.Top + height * 0.75f);
        SharpDX.Direct2D1.RoundedRectangle highlight = default(SharpDX.Direct2D1.RoundedRectangle);
        highlight.Rect = spot;
        highlight.RadiusX = 2f;
        highlight.RadiusY = 2f;
        callout.SetHighlightShape(highlight);
        return callout;
    }

    /// <summary>
    /// The gap is the distance from the line to the candidate's near edge; FlipLabel uses it when
    /// switching sides.
    /// </summary>
    private RawRectangleF PlaceLabel(float lineX, RawRectangleF candidate, RawRectangleF area, bool toRight, List<RawRectangleF> placed, ref bool fits)
    {
        float gap = toRight ? candidate.Left - lineX : lineX - candidate.Right;
        return FindFreeSpot(gap, candidate, area, toRight, placed, ref fits);
    }

    /// <summary>
    /// Tries up to 20 moves. A spot inside the area on its own side is checked against every placed
    /// rectangle: on the first overlap it steps down by its height plus 1, and on reaching the area
    /// bottom it switches side and restarts from FlipLabel at the candidate's row. With no overlap
    /// it fits. A spot outside the area switches side the same way. After 20 tries without a fit,
    /// fits stays false and the last spot is returned.
    /// </summary>
    private RawRectangleF FindFreeSpot(float gap, RawRectangleF candidate, RawRectangleF area, bool toRight, List<RawRectangleF> placed, ref bool fits)
    {
        RawRectangleF spot = candidate;
        fits = false;
        for (int attempt = 0; attempt < 20; attempt++)
        {
            if ((toRight && spot.Right <= area.Right) || (!toRight && spot.Left >= area.Left))
            {
                bool collided = false;
                foreach (RawRectangleF other in placed)
                {
                    if (RectanglesOverlap(spot, other))
                    {
                        float height;
                        height = spot.Bottom - spot.Top;
                        spot.Top += height + 1;
                        spot.Bottom += height + 1;
                        if (spot.Bottom >= area.Bottom)
                        {
                            toRight = !toRight;
                            spot = FlipLabel(gap, candidate, toRight);
                        }
                        collided = true;
                        break;
                    }
                }
                if (!collided)
                {
                    fits = true;
                    break;
                }
            }
            else
            {
                toRight = !toRight;
                spot = FlipLabel(gap, candidate, toRight);
            }
        }
        return spot;
    }

    /// <summary>
    /// The comparisons are strict, so rectangles that only share an edge do not overlap: 0 to 10
    /// and 10 to 20 count as apart.
    /// </summary>
    public static bool RectanglesOverlap(RawRectangleF first, RawRectangleF second)
    {
        bool horizontal = first.Left < second.Right && first.Right > second.Left;
        bool vertical = first.Top < second.Bottom && first.Bottom > second.Top;
        return horizontal && vertical;
    }

    /// <summary>
    /// Moves the candidate sideways by its width plus twice the gap, to the left when the flag is
    /// true and to the right otherwise, keeping its top and bottom. Candidate 110 to 170 with gap
    /// 10 becomes 30 to 90 leftwards or 190 to 250 rightwards.
    /// </summary>
    private RawRectangleF FlipLabel(float gap, RawRectangleF candidate, bool toLeft)
    {
        float width = candidate.Right - candidate.Left;
        float left = toLeft ? candidate.Left - width - 2 * gap : candidate.Left + width + 2 * gap;
        float right = left + width;
        return new RawRectangleF(left, candidate.Top, right, candidate.Bottom);
    }

    /// <summary>
    /// Writes the marker table top-down, starting 5 below the plot top. Each enabled track gets a
    /// header and then one row per enabled mode with its level, or a single grey placeholder row
    /// when the track has no levels. A flagged track also gets a block with its frequency
    /// difference to its reference track and the level difference per mode. Each label starts where
    /// the previous one ends, and the table stops after the track whose rows reach GetLastIndex.
    /// </summary>
    private void BuildMarkerTable(MapSurface surface)
    {
        surface.SetRows(null);
        surface.SetRows(new List<TextLabel>());
        ushort track;
        float y;
        ushort mode, modeIndex;
        string line, text;
        TextLabel header, row;
        ushort reference;
        string summary;
        TextLabel block;
        float headerX;
        RawColor4 headerColor, rowColor;
        string format = TraceData.GetUnitSymbol(chartState.GetFormat());
        string unit = TraceData.GetUnitName(chartState.GetFormat());
        y = chartState.GetTopOffset() + 5;
        headerX = chartState.GetLeftOffset() + 4;
        float rowX = chartState.GetLeftOffset() + 8;
        TraceData.Mode displayed = GetDisplayedMode();
        headerColor = ThemeColors.FromTheme(ThemeColors.ThemeColor.LIGHT_GRAY);
        for (track = 0; track < chartState.GetTracks().Count; track++)
        {
            if (chartState.IsTrackEnabled(track))
            {
                string title = MapSurface.FormatTrackHeading(chartState.GetTrackValue(track), track);
                header = new TextLabel(chartState.GetMode(), title, headerX, y, headerColor, true, false, -1, StartupMarker.HorizontalAlign.LEFT, StartupMarker.VerticalAlign.MIDDLE, false, 0f, WordWrapping.NoWrap);
                y = header.GetTop() + header.GetHeight();
                surface.GetRows().Add(header);
                for (mode = 0; mode < 5; mode++)
                {
                    if (chartState.GetMaskFlags()[mode])
                    {
                        text = MapSurface.FormatRowStart((TraceData.Mode)mode);
                        rowColor = mode == (int)displayed ? selectedColor : ThemeColors.FromTheme(ThemeColors.ThemeColor.GREEN);
                        bool hasLevels = chartState.IsTrackOn(track);
                        if (hasLevels)
                        {
                            float level = chartState.GetTrackLevel(track, mode);
                            // The level is converted from dBm into the chart format, formatted
                            // with that format's symbol and followed by the unit name.
                            string value = TraceData.ConvertUnit(TraceData.AmplitudeUnit.DBM, level, chartState.GetFormat()).ToString(format).Replace(ObfuscatedStringCache.GetString(667339076), ObfuscatedStringCache.GetString(667323071)).Replace(ObfuscatedStringCache.GetString(667339086), ObfuscatedStringCache.GetString(667323072));
                            text = text + value + unit;
                        }
                        else
                        {
                            rowColor = disabledColor;
                            text = ObfuscatedStringCache.GetString(667323081);
                        }
                        row = new TextLabel(chartState.GetMode(), text, rowX, y, rowColor, false, false, -1, StartupMarker.HorizontalAlign.LEFT, StartupMarker.VerticalAlign.MIDDLE, false, 0f, WordWrapping.NoWrap);
                        surface.GetRows().Add(row);
                        y = row.GetTop() + row.GetHeight();
                        if (!hasLevels)
                        {
                            // After the placeholder row the remaining modes of this track are
                            // skipped.
                            break;
                        }
                    }
                }
            }
            if (chartState.IsTrackFlagged(track))
            {
                double trackValue = chartState.GetTrackValue(track);
                reference = chartState.GetTrackCode(track);
                // The difference is this track's value minus the reference track's; both track
                // numbers appear counted from 1.
                double delta = trackValue - chartState.GetTrackValue(reference);
                string[] parts = new string[5];
                parts[0] = ObfuscatedStringCache.GetString(667323105);
                parts[1] = (track + 1).ToString();
                parts[2] = ObfuscatedStringCache.GetString(667323127);
                parts[3] = (reference + 1).ToString();
                parts[4] = ObfuscatedStringCache.GetString(667406116);
                string title = string.Concat(parts);
                string deltaText = ObfuscatedStringCache.GetString(667386048) + delta.ToString(ObfuscatedStringCache.GetString(667386177)) + ObfuscatedStringCache.GetString(667342561);
                summary = title + Environment.NewLine + deltaText;
                for (modeIndex = 0; modeIndex < 5; modeIndex++)
                {
                    if (chartState.GetMaskFlags()[modeIndex])
                    {
                        line = MapSurface.FormatRowStart((TraceData.Mode)modeIndex);
                        if (chartState.IsTrackOn(track))
                        {
                            // Both levels are held in dBm, as the rows above read them, so their
                            // difference is in dB whatever the chart format.
                            double difference = chartState.GetTrackLevel(track, modeIndex) - chartState.GetTrackLevel(reference, modeIndex);
                            line = line + difference.ToString(ObfuscatedStringCache.GetString(667386812)) + ObfuscatedStringCache.GetString(667323130);
                        }
                        else
                        {
                            line += ObfuscatedStringCache.GetString(667323081);
                        }
                        summary = summary + Environment.NewLine + line;
                    }
                }
                block = new TextLabel(chartState.GetMode(), summary, headerX + 15, y, headerColor, false, false, -1, StartupMarker.HorizontalAlign.LEFT, StartupMarker.VerticalAlign.MIDDLE, false, 0f, WordWrapping.Wrap);
                y = block.GetTop() + block.GetHeight();
                surface.GetRows().Add(block);
            }
            // The limit is checked after each whole track, so that track's rows may run past it.
            if (y >= chartState.GetLastIndex())
            {
                break;
            }
        }
    }

    /// <summary>
    /// Returns the primary style when its mode is enabled, otherwise the first enabled of minimum,
    /// peak, normal, average and maximum. With no mode enabled the primary style is returned
    /// anyway.
    /// </summary>
    private TraceData.Mode GetDisplayedMode()
    {
        bool[] flags = chartState.GetMaskFlags();
        TraceData.Mode mode = chartState.GetPrimaryStyle();
        if (!flags[(int)mode])
        {
            if (flags[1])
            {
                mode = TraceData.Mode.MINIMUM;
            }
            else if (flags[2])
            {
                mode = TraceData.Mode.PEAK;
            }
            else if (flags[0])
            {
                mode = TraceData.Mode.NORMAL;
            }
            else if (flags[4])
            {
                mode = TraceData.Mode.AVERAGE;
            }
            else if (flags[3])
            {
                mode = TraceData.Mode.MAXIMUM;
            }
        }
        return mode;
    }

    /// <summary>
    /// Appends one line holding the label, the level converted from dBm into the chart format, a
    /// unit name and the frequency.
    /// </summary>
    private void AddChannelText(List<string> texts, string label, double level, double frequency, bool startup)
    {
        string unit = TraceData.GetUnitName(startup ? TraceData.AmplitudeUnit.DBM : chartState.GetFormat());
        string format = TraceData.GetUnitSymbol(chartState.GetFormat());
        double converted = TraceData.ConvertUnit(TraceData.AmplitudeUnit.DBM, level, chartState.GetFormat());
        string value = converted.ToString(format).Replace(ObfuscatedStringCache.GetString(667339076), ObfuscatedStringCache.GetString(667323071)).Replace(ObfuscatedStringCache.GetString(667339086), ObfuscatedStringCache.GetString(667323072));
        texts.Add(ObfuscatedStringCache.GetString(667347687) + label + ObfuscatedStringCache.GetString(667408865) + value + unit + ObfuscatedStringCache.GetString(667323139) + frequency.ToString(ObfuscatedStringCache.GetString(667398272)) + ObfuscatedStringCache.GetString(667342561));
    }

    /// <summary>
    /// The bar spans center - width/2 to center + width/2 in frequency and runs from the level's y
    /// down to the plot bottom. Center 2412 with width 5 spans 2409.5 to 2414.5 before mapping to
    /// x.
    /// </summary>
    private RawRectangleF BuildBar(double center, double width, double level)
    {
        float start = (float)(center - width / 2);
        float end = (float)(center + width / 2);
        float left = FrequencyToX(start);
        float right = FrequencyToX(end);
        float top = LevelToY((float)level);
        return new RawRectangleF(left, top, right, chartState.GetBottomOffset());
    }

    /// <summary>
    /// Returns rowCount slots filled newest first: slot 0 holds the trace at last, slot 1 the one
    /// before, for last - first + 1 traces, where first is last - rowCount + 1 or 0. With last 9
    /// and rowCount 4 it reads traces 9, 8, 7 and 6. With last 2 and rowCount 4 it reads 2, 1 and
    /// 0, and slot 3 stays null. Traces over 1500 points go through the same low/high alternation
    /// as the live traces; shorter ones are copied point by point.
    /// </summary>
    private SignalProfile[] CollectWaterfallRows(TraceSet store, ushort rowCount, ushort last)
    {
        ushort point;
        SignalProfile trace;
        ushort row, length, position;
        int factor;
        SignalProfile[] rows = new SignalProfile[rowCount];
        ushort first = 0;
        if (last > rowCount - 1)
        {
            first = (ushort)(last - rowCount + 1);
        }
        bool reducing;
        ushort reducedLength;
        SignalProfile reduced;
        double level;
        double offset = 0;
        row = 0;
        for (position = first; position <= last; position++)
        {
            trace = store.GetTrace((ushort)(last - row));
            length = trace.GetLength();
            reducing = length > 1500;
            factor = 1;
            if (reducing)
            {
                factor = GetReductionFactor(length);
            }
            reducedLength = (ushort)(length / factor);
            double step = (trace.GetEnd() - trace.GetStart()) / (reducedLength - 1);
            reduced = new SignalProfile(trace.GetStart(), step, reducedLength);
            double high = -140;
            double low = 50;
            int phase = 0;
            ushort reducedPosition = 0;
            for (point = 0; point < length; point++)
            {
                level = trace.GetLevelCorrected(point, null, false) + offset;
                if (reducing)
                {
                    AccumulateReduced(point, factor, level, ref phase, ref reduced, ref high, ref low, ref reducedPosition);
                }
                else
                {
                    reduced.SetSample(point, (float)level);
                }
            }
            rows[row] = reduced;
            row++;
        }
        return rows;
    }

    /// <summary>
    /// x = left offset + (frequency - start - extent) * GetGapHeight. In Wi-Fi mode the start is 15
    /// below the base value for the extended, thirteen and twenty-eight variants, and fixed at 2408
    /// otherwise. Outside Wi-Fi mode, base 2400, extent 0, factor 2 and left offset 50 put 2412 at
    /// 50 + 12*2 = 74.
    /// </summary>
    private float FrequencyToX(double frequency)
    {
        double start = chartState.GetBaseValue();
        if (chartState.GetProjection() == TraceData.AnalyzerMode.MODE_WIFI_ANALYZER)
        {
            start = chartState.GetBaseValue();
            if (chartState.IsExtendedRange())
            {
                start -= 15;
            }
            else if (chartState.IsVariantThirteen() || chartState.IsVariantTwentyEight())
            {
                start -= 15;
            }
            else
            {
                start = 2408;
            }
        }
        return (float)(chartState.GetLeftOffset() + (frequency - start - chartState.GetExtent()) * chartState.GetGapHeight());
    }

    /// <summary>
    /// Higher levels give smaller y. With top 10, ceiling 0 and factor 3, a level of -20 lands at
    /// 10 + 20*3 = 70 and the ceiling itself at 10.
    /// </summary>
    private float LevelToY(float level)
    {
        return (float)(chartState.GetTopOffset() + (chartState.GetCeiling() - level) * chartState.GetGapWidth());
    }

    /// <summary>
    /// Adds a REFERENCE marker for each path frequency that IsInRange accepts between the displayed-mode
    /// trace's first and last positions. The marker text shows level, name or enabled state as
    /// configured, and no per-mode levels are kept. A displayed trace with fewer than two points
    /// gives an empty surface.
    /// </summary>
    private MapSurface BuildPathSurface(SignalProfile[] traces)
    {
        MapSurface surface = new MapSurface();
        surface.SetMarkers(null);
        surface.SetMarkers(new List<PlotTrace>());
        surface.SetFrequencies(null);
        surface.SetLevels(null);
        SignalProfile trace;
        ushort path;
        double frequency;
        PlotTrace marker;
        bool showLevel, showEnabled;
        string text;
        TraceData.Mode displayed = GetDisplayedMode();
        trace = traces[(int)displayed];
        if (trace == null || trace.GetLength() <= 1)
        {
            return surface;
        }
        try
        {
            RawColor4 lineColor = ThemeColors.FromColor(Color.FromArgb(chartState.GetTrackCount()));
            double start = trace.GetPosition(0);
            double end = trace.GetPosition((ushort)(trace.GetLength() - 1));
            showLevel = chartState.GetIsVisible();
            showEnabled = chartState.GetIsEnabled();
            bool showNames = chartState.GetHasNames();
            bool showText = showLevel | showEnabled | showNames;
            for (path = 0; path < chartState.GetPathCount(); path++)
            {
                frequency = chartState.GetPathValue(path);
                if (MapSurface.IsInRange(frequency, start, end))
                {
                    float level = (float)Math.Round(trace.InterpolateLevel(frequency), 2);
                    text = string.Empty;
                    if (showText)
                    {
                        text = MapSurface.FormatMarkerText(0, showLevel ? level : float.NaN, chartState.GetFormat(), chartState.GetPathName(path), showEnabled, frequency, TrackSettings.TrackMode.REFERENCE);
                    }
                    marker = new PlotTrace(chartState.GetMode(), 0, text, null, FrequencyToX((float)frequency), 0f, TrackSettings.TrackMode.REFERENCE);
                    marker.SetVisible(true);
                    marker.SetColor(lineColor);
                    surface.GetMarkers().Add(marker);
                }
            }
        }
        catch (Exception ex)
        {
            PostMessage(ObfuscatedStringCache.GetString(667323156) + ex.ToString());
        }
        return surface;
    }

    /// <summary>
    /// Builds one label per marker reading whose span lies wholly inside the trace; the span is
    /// GetPrimaryValue plus and minus half of GetSecondaryValue. A reading at 100 with width 20
    /// spans 90 to 110 and is dropped if the trace ends at 105. The text holds the reading's label
    /// when GetIsAnimated is set, and the level when GetIsScaled is set: in watts with an SI
    /// prefix, in DBUV, or in the chart format.
    /// </summary>
    private List<LabelPainter> BuildMarkerLabels(SignalProfile trace)
    {
        ushort marker;
        MarkerData data;
        StringBuilder label;
        string levelText;
        List<LabelPainter> labels = null;
        try
        {
            labels = new List<LabelPainter>();
            float level;
            string format, unit;
            double low, high;
            bool hasName;
            ushort count = chartState.GetMarkerCount();
            format = TraceData.GetUnitSymbol(chartState.GetFormat());
            unit = TraceData.GetUnitName(chartState.GetFormat());
            for (marker = 0; marker < count; marker++)
            {
                data = chartState.GetMarkers()[marker];
                foreach (Reading reading in data.GetReadings())
                {
                    low = reading.GetPrimaryValue() - (reading.GetSecondaryValue() / 2);
                    high = reading.GetPrimaryValue() + (reading.GetSecondaryValue() / 2);
                    if (low >= trace.GetStart() && high <= trace.GetEnd())
                    {
                        level = chartState.GetMarkerLevel(marker, trace, reading);
                        label = new StringBuilder();
                        hasName = chartState.GetIsAnimated() && !string.IsNullOrEmpty(reading.GetLabel());
                        if (hasName)
                        {
                            label.Append(reading.GetLabel());
                        }
                        if (chartState.GetIsScaled())
                        {
                            if (hasName)
                            {
                                label.Append(Environment.NewLine);
                            }
                            levelText = string.Empty;
                            if (chartState.GetFormat() == TraceData.AmplitudeUnit.WATT)
                            {
                                double watts = TraceData.DbmToWatts(level);
                                string prefix = TraceData.GetSiPrefix(ref watts);
                                levelText = watts.ToString(ObfuscatedStringCache.GetString(667386186)).Replace(ObfuscatedStringCache.GetString(667339076), ObfuscatedStringCache.GetString(667323071)).Replace(ObfuscatedStringCache.GetString(667339086), ObfuscatedStringCache.GetString(667323072)) + prefix;
                            }
                            else if (chartState.GetFormat() == TraceData.AmplitudeUnit.DBUV)
                            {
                                levelText = TraceData.DbmToDbuV(level).ToString(format) + unit;
                            }
                            else
                            {
                                levelText = level.ToString(format) + unit;
                            }
                            label.Append(levelText);
                        }
                        LabelPainter painter = new LabelPainter(chartState.GetMode(), FrequencyToX((float)low), FrequencyToX((float)high), LevelToY(level), label.ToString(), data.IsBackgroundFilled(), chartState.GetIsMirrored(), ThemeColors.FromColor(data.GetColor()), chartState.GetColumns(), data.GetShapeKind(), (MarkerData.SignalClass)data.GetSignalClass(), chartState.GetIsRotated());
                        labels.Add(painter);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            PostMessage(ObfuscatedStringCache.GetString(667323189) + ex.ToString());
        }
        return labels;
    }

    /// <summary>
    /// Works on the displayed-mode trace after any reduction. If either route has points inside the
    /// trace's span, the trace is packed as frequency and level points. Each route found in the
    /// span is tested with HasCrossing and drawn as a screen polyline, and SetInitialized records
    /// whether any crossing was found. With no route in range the result is null; with no trace a
    /// message is posted and null returned.
    /// </summary>
    private StateHolder BuildDetectorState(PointSeries first, PointSeries second, SignalProfile[] traces)
    {
        SignalProfile trace;
        StateHolder state;
        ushort point;
        bool secondHit, firstHit;
        List<RawVector2> points;
        double start, end;
        bool firstCross, secondCross;
        TraceData.Mode displayed = GetDisplayedMode();
        trace = traces[(int)displayed];
        state = null;
        if (trace == null || trace.GetLength() == 0)
        {
            PostMessage(ObfuscatedStringCache.GetString(667323218));
        }
        else
        {
            start = trace.GetStart();
            end = trace.GetEnd();
            secondHit = false;
            if (second != null && second.GetCount() > 0)
            {
                secondHit = second.GetPointsInRange(start, end).Count > 0;
            }
            firstHit = false;
            if (first != null && first.GetCount() > 0)
            {
                firstHit = first.GetPointsInRange(start, end).Count > 0;
            }
            if (secondHit || firstHit)
            {
                points = new List<RawVector2>((int)trace.GetLength());
                for (point = 0; point < trace.GetLength(); point++)
                {
                    float level = trace.GetValueAt(point);
                    double frequency = trace.GetPosition(point);
                    points.Add(new RawVector2((float)frequency, level));
                }
                state = new StateHolder();
                firstCross = false;
                secondCross = false;
                if (secondHit)
                {
                    secondCross = second.HasCrossing(points, true);
                    state.SetSecondaryBuffer(BuildPolyLine(second, 1));
                }
                if (firstHit)
                {
                    firstCross = first.HasCrossing(points, false);
                    state.SetPrimaryBuffer(BuildPolyLine(first, 0));
                }
                state.SetInitialized(firstCross || secondCross);
            }
        }
        return state;
    }

    /// <summary>
    /// Maps every route point to screen coordinates and splits them into the first point and the
    /// rest, the two parts PolyLine takes. An empty series gives null, and a single point gives an
    /// empty rest.
    /// </summary>
    private PolyLine BuildPolyLine(PointSeries series, int kind)
    {
        ushort i;
        int count;
        ushort j;
        float[] xs, ys;
        PolyLine line = null;
        count = series.GetCount();
        if (count > 0)
        {
            xs = new float[count];
            ys = new float[count];
            for (i = 0; i < count; i++)
            {
                xs[i] = FrequencyToX(series.GetPoints()[i].X);
                ys[i] = LevelToY(series.GetPoints()[i].Y);
            }
            RawVector2[] rest;
            float firstX = xs[0];
            rest = new RawVector2[count - 1];
            for (j = 1; j < count; j++)
            {
                rest[j - 1] = new RawVector2(xs[j], ys[j]);
            }
            line = new PolyLine(rest, new RawVector2(firstX, ys[0]));
        }
        return line;
    }

    /// <summary>
    /// Errors and reports share the output queue with the relayed items, in posting order.
    /// </summary>
    private void PostMessage(string message)
    {
        outgoingQueue.Enqueue(message);
    }

    /// <summary>
    /// Snapshots the counters and ChartState's counter report under the counter lock, then posts
    /// one ';'-separated line. The line holds the UTC timestamp in invariant culture, then mode,
    /// average draw time, refreshes, scans, messages, idle refreshes, maximum draw time, the
    /// counter report and skips.
    /// </summary>
    public void LogStatusReport()
    {
        try
        {
            string modeName = string.Empty;
            string counterReport = string.Empty;
            StringBuilder report;
            uint refreshes, scans, messages, idleRefreshes, maxSweep, skipped;
            string timestamp;
            TraceData.AnalyzerMode mode;
            double averageSweep;
            lock (counterLock)
            {
                mode = chartState.GetProjection();
                modeName = mode.ToString();
                // Integer division: 1050 ms over 4 sweeps gives 262, not 262.5, and no sweeps
                // gives 0.
                averageSweep = counters.SweepCount > 0 ? counters.TotalSweepMs / counters.SweepCount : 0L;
                refreshes = counters.RefreshCount;
                scans = counters.ScanCount;
                messages = counters.MessageCount;
                idleRefreshes = counters.IdleRefreshCount;
                maxSweep = counters.MaxSweepMs;
                counterReport = chartState.TakeCounterReport();
                skipped = counters.SkippedRefreshCount;
            }
            report = new StringBuilder();
            timestamp = DateTime.UtcNow.ToString(ObfuscatedStringCache.GetString(667323290), CultureInfo.InvariantCulture);
            report.Append(ObfuscatedStringCache.GetString(667323325)).Append(timestamp).Append(';').Append(modeName).Append(';').Append(averageSweep.ToString()).Append(';').Append(refreshes).Append(';').Append(scans).Append(';').Append(messages).Append(';').Append(idleRefreshes).Append(';').Append(maxSweep).Append(';').Append(counterReport).Append(';').Append(skipped);
            PostMessage(report.ToString());
            // The counters are reset after posting, so each report covers the time since the
            // previous one.
            ResetCounters();
        }
        catch (Exception ex)
        {
            PostMessage(ObfuscatedStringCache.GetString(667323336) + ex.ToString());
        }
    }
}
