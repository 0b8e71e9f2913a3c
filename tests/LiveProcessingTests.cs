using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;

public class LiveProcessingTests
{
    internal static T WaitFor<T>(Func<T> probe, int milliseconds = 10000) where T : class
    {
        var watch = Stopwatch.StartNew();
        T result;
        while ((result = probe()) == null && watch.ElapsedMilliseconds < milliseconds)
        {
            Thread.Sleep(20);
        }
        return result;
    }

    /// <summary>What the chart host hands ChartState: the view's geometry, shown traces and range.</summary>
    internal static void ConfigureView(ChartState chart)
    {
        var view = new RenderSettings();
        // Start 2400 MHz, 99 steps of 1 MHz, spectrum analyser mode, no offset.
        view.SetShapeParams(TraceData.Alignment.MAIN_SUBORDINATE_DEVICE, 2400.0, 99, 1.0, 1f, TraceData.AnalyzerMode.MODE_SPECTRUM_ANALYZER, 0.0);
        chart.SetPendingSettings(view);
        // 2 pixels per MHz from x 10, 3 pixels per dB from y 20, with 0 dBm at the top.
        view.SetInsets(null, 2f, 3f, 10f, 610f, 20f, 400f, 0f, 0f, -120f);
        chart.SetPendingRoute(view);
        view.SetFlags(true, false, false, false, false, 0, 0, false, false, false, false, false, 1f, TraceData.Mode.NORMAL);
        chart.SetPendingTrack(view);
        // Shown, with a picture 200 wide and 40 rows high; the ceiling and floor stay 0 and -120.
        view.SetRange(true, 40, 200, 0f, -120f, false, false, false, 1f);
        chart.SetPendingDisplay(view);
    }

    [Fact]
    public void WorkerStoresRelaysAndPublishesChartFrames()
    {
        var queue = new ConcurrentQueue<object>();
        var live = new EventLog();
        var history = new TraceSet(100);
        var worker = new TraceProcessor(queue, live, history);
        worker.StartWorker();
        try
        {
            ChartState chart = WaitFor(() => worker.GetAnalyzer());
            Assert.NotNull(chart);
            ConfigureView(chart);

            var levels = new float[100];
            for (int i = 0; i < levels.Length; i++)
            {
                levels[i] = -100f + i % 10;
            }
            queue.Enqueue("status text");
            for (int t = 0; t < 3; t++)
            {
                queue.Enqueue(new SignalProfile(2400.0, 1.0, ref levels, DateTime.Now));
            }

            PrintPageData frame = WaitFor(() => chart.TryDrain(out PrintPageData data, false, false, false) ? data : null);
            Assert.NotNull(frame);
            PolyLine live0 = frame.GetHeader().GetLines()[0];
            Assert.Equal(10f, live0.First.X);
            Assert.Equal(20f + 100f * 3f, live0.First.Y);
            Assert.Equal(99, live0.GetSegmentCount());
            Assert.Equal(10f + 99 * 2f, live0.Rest[98].X);
            Assert.Equal(20f + 91f * 3f, live0.Rest[98].Y);
            Assert.Null(frame.GetHeader().GetLines()[1]);

            object[] relayed = worker.GetOutgoingQueue().ToArray();
            Assert.Equal("status text", relayed[0]);
            Assert.Equal(3, relayed.OfType<SignalProfile>().Count());
            Assert.DoesNotContain(relayed, item => item is string && (string)item != "status text");

            // The spectrogram picture of the live trace, as wide and high as the view asks.
            Assert.Equal(200, frame.GetPreview().Width);
            Assert.Equal(40, frame.GetPreview().Height);
        }
        finally
        {
            worker.StopWorker();
        }
    }

    [Fact]
    public void WorkerCompressesTheSharedHistoryEveryTwentySeconds()
    {
        var queue = new ConcurrentQueue<object>();
        var history = new TraceSet(100);
        var levels = new float[40000];
        for (int t = 0; t < 16; t++)
        {
            Assert.True(history.AddTrace(new SignalProfile(2400.0, 0.001, ref levels, DateTime.Now), false, out string log), log);
        }
        var worker = new TraceProcessor(queue, new EventLog(), history);
        worker.StartWorker();
        try
        {
            queue.Enqueue(new SignalProfile(2400.0, 0.001, ref levels, DateTime.Now));
            Thread.Sleep(1000);
            Assert.Empty(history.GetBlocksCopy());

            Thread.Sleep(20500);
            queue.Enqueue(new SignalProfile(2400.0, 0.001, ref levels, DateTime.Now));
            Assert.NotNull(WaitFor(() => history.GetBlocksCopy().Count > 0 ? history : null));
            Assert.Equal(0, history.CountUncompressed(10));

            // An empty sweep at the next try is reported, and the worker goes on relaying.
            Thread.Sleep(20500);
            var empty = new float[0];
            queue.Enqueue(new SignalProfile(2400.0, 0.001, ref empty, DateTime.Now));
            queue.Enqueue("still relaying");
            Assert.NotNull(WaitFor(() => worker.GetOutgoingQueue().Contains("still relaying") ? history : null));
        }
        finally
        {
            worker.StopWorker();
        }
    }

    [Fact]
    public void WifiChannelTablesAndGroupedPeaks()
    {
        Assert.Equal(new[] { 2412.0, 1.0 }, new[] { WifiChannels.GetChannelInfo24(0).CenterMhz, WifiChannels.GetChannelInfo24(0).Channel });
        Assert.Equal(new[] { 5825.0, 165.0 }, new[] { WifiChannels.GetChannelInfo5Low(12).CenterMhz, WifiChannels.GetChannelInfo5Low(12).Channel });
        Assert.Equal(new[] { 5210.0, 42.0 }, new[] { WifiChannels.GetChannelInfo5Ghz80(0).CenterMhz, WifiChannels.GetChannelInfo5Ghz80(0).Channel });
        Assert.Equal(7115.0, WifiChannels.GetTopChannel());

        WifiChannels.ClearRecorded();
        foreach (double level in new[] { -50.0, -90.0, -70.0, -65.0, -80.0, -60.0 })
        {
            WifiChannels.RecordLevel(level);
        }
        Assert.Equal(-60.0, WifiChannels.GetPeakLevel(WifiChannels.PeakKind.PEAK_COL_BLUE));
        Assert.Equal(-60.0, WifiChannels.GetPeakLevel(WifiChannels.PeakKind.Width80));
        Assert.Throws<ArgumentOutOfRangeException>(() => WifiChannels.GetPeakLevel(WifiChannels.PeakKind.Width160));
        WifiChannels.ClearRecorded();
    }
}
