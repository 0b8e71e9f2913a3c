using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;

// The uploader window's tests take the first serial port listed, so no two stand-in instruments run at once.
[Collection("Windows")]
public class InstrumentTests
{
    [Fact]
    public void ReceiveRingHandsOutAFrameThatWrapsAsItsTwoPieces()
    {
        var small = new CircularBuffer(8);
        small.TryWrite(new byte[] { 1, 2, 3, 4, 5, 6 }, 6);
        small.Skip(6);
        small.TryWrite(new byte[] { 9, 10, 11, 12, 13, 14 }, 6);
        Assert.True(small.TryReadSpans(out ByteSpanPair spans, 6, 1, false));
        Assert.Equal(new byte[] { 10 }, spans.GetFirstSpan().ToArray());
        Assert.Equal(new byte[] { 11, 12, 13, 14 }, spans.GetSecondSpan().Value.ToArray());
        Assert.Equal(0, small.GetCount());
    }

    [Fact]
    public void ReceiveRingStripsOnlyAWholeMarkerInsideItsWindow()
    {
        // A marker past the end of the window (2 bytes from offset 4) is not looked at.
        var ring = new CircularBuffer(64);
        ring.TryWrite(new byte[] { 1, 2, 3, 4, 5, 6, 255, 254, 255, 254, 0 }, 11);
        Assert.False(ring.TryStripByteOrderMark(2, true, 4));
        Assert.Equal(11, ring.GetCount());

        // The rest of the marker must follow its first byte directly.
        ring = new CircularBuffer(64);
        ring.TryWrite(new byte[] { 255, 1, 254, 255, 254, 0 }, 6);
        Assert.False(ring.TryStripByteOrderMark(6, true, 0));
        Assert.Equal(6, ring.GetCount());

        // A whole marker after other bytes is stripped with what lies before it.
        ring = new CircularBuffer(64);
        ring.TryWrite(new byte[] { 7, 7, 255, 254, 255, 254, 0, 9 }, 8);
        Assert.True(ring.TryStripByteOrderMark(8, true, 0));
        Assert.Equal(1, ring.GetCount());
    }

    [Fact]
    public void AnalyzerSettingsRoundTripThroughJson()
    {
        var settings = new AnalyzerSettings();
        settings.StartFrequencyMHz = 2400.5;
        settings.StepFrequencyMHz = 0.25;
        settings.FreqSpectrumDataPoints = 112;
        settings.Mode = TraceData.AnalyzerMode.MODE_WIFI_ANALYZER;
        string path = Path.GetTempFileName();
        try
        {
            settings.SaveToFile(path);
            Assert.Contains("\"StartMHZ\": 2400.5", File.ReadAllText(path));
            AnalyzerSettings loaded = AnalyzerSettings.LoadFromFile(path);
            Assert.Equal(2400.5, loaded.StartFrequencyMHz);
            Assert.Equal(0.25, loaded.StepFrequencyMHz);
            Assert.Equal(112, loaded.FreqSpectrumDataPoints);
            Assert.Equal(111, loaded.FreqSpectrumSteps);
            Assert.Equal(TraceData.AnalyzerMode.MODE_WIFI_ANALYZER, loaded.Mode);
        }
        finally
        {
            File.Delete(path);
        }
    }

    private static bool WaitUntil(Func<bool> condition, int milliseconds = 10000)
    {
        var watch = Stopwatch.StartNew();
        while (!condition() && watch.ElapsedMilliseconds < milliseconds)
        {
            Thread.Sleep(20);
        }
        return condition();
    }

    [Fact]
    public void ConnectsSendsFramedCommandsAndDisconnects()
    {
        using (var instrument = new Instrument("061", "03.31"))
        using (var controller = new MountController(true, false, true))
        {
            Assert.True(controller.Connect(instrument.PortName));
            Assert.True(controller.IsModelReady());
            Assert.Equal("03.31", controller.GetFirmwareVersion());
            Assert.Equal(LicenseManager.ModelType.MODEL_RFETABPRO, controller.GetMainModel());

            controller.SendSweepCommandSimple(2400.0, 2500.0, 0);
            Assert.True(WaitUntil(() => instrument.GetCommands().Any(c => c.StartsWith("k00249F00 002625A0 ", StringComparison.Ordinal))), string.Join(" | ", instrument.GetCommands()));

            controller.CloseConnection(false);
            Assert.False(controller.IsConnected2());
            Assert.False(controller.IsModelReady());
        }
    }

    [Fact]
    public void SweepsReachTheHistoryAndTheWorkerAndSaveAndLoad()
    {
        string path = Path.Combine(Path.GetTempPath(), "sweeps-" + Guid.NewGuid().ToString("N") + ObfuscatedStringCache.GetString(667395270));
        using (var instrument = new Instrument("061", "03.31"))
        using (var controller = new MountController(true, false, true))
        {
            Assert.True(controller.Connect(instrument.PortName));
            // The reader queues each decoded sweep; its frame prefix is a hidden string, so the
            // sweeps are queued here as the reader would queue them.
            var queue = (ConcurrentQueue<object>)typeof(MountController).GetField("commandQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);
            for (int t = 0; t < 3; t++)
            {
                queue.Enqueue(TraceFileTests.MakeTrace(t, DateTime.Now));
            }
            TraceSet history = controller.GetTraceStore();
            Assert.True(WaitUntil(() =>
            {
                controller.ProcessQueuedResponses(true, out string last);
                return history.GetCount() == 3;
            }));

            Assert.True(controller.SaveTrace(path, false));
            history.ResetStore();
            Assert.True(controller.LoadTraceFile(path));
            Assert.Equal(3, history.GetCount());
            Assert.Equal(TraceFileTests.MakeTrace(2, DateTime.Now).GetValueAt(5), history.GetTrace(2).GetValueAt(5));
        }
        File.Delete(path);
    }

    [Fact]
    public void GpsPositionSentenceIsRead()
    {
        using (var instrument = new Instrument("061", "03.31"))
        using (var controller = new MountController(true, false, true))
        {
            Assert.True(controller.Connect(instrument.PortName));
            instrument.Send("#GNRMC,123519.00,4807.038N01131.000E,07,12000,5,5");
            Assert.True(WaitUntil(() => { controller.ProcessQueuedResponses(true, out string last); return controller.GetGpsTime() == "12:35:19.00"; }));
            Assert.Equal(7, controller.GetGpsSatellites());
            Assert.Equal(12f, controller.GetCalculatedSpeed());
        }
    }

    [Fact]
    public void ConnectingWhereNothingAnswersFails()
    {
        using (var silent = new PseudoTerminal())
        using (var controller = new MountController(true, false, true))
        {
            Assert.False(controller.Connect(silent.PortName));
            Assert.False(controller.IsModelReady());
        }
    }
}
