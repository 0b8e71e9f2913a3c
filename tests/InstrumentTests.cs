using System;
using System.IO;
using System.Text;
using Xunit;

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
}
