using System;
using Xunit;

public class FrameDecodingTests
{
    [Fact]
    public void SweepFrameBytesBecomeLevels()
    {
        var profile = new SignalProfile(2400.0, 1.0, 6);
        byte[] frame = { 0, 40, 255, 100 };
        byte[] tail = { 20, 60 };
        Assert.True(profile.TryReadFrame(frame, tail, 2.5f, out string message, false, false, TraceData.InputAttenuation.Direct), message);
        Assert.Equal(new[] { 12.5f, -7.5f, -115f, -37.5f, 2.5f, -17.5f }, Array.ConvertAll(new ushort[] { 0, 1, 2, 3, 4, 5 }, profile.GetValueAt));

        // A frame that does not fill the profile is refused and leaves the samples as they were.
        Assert.False(profile.TryReadFrame(new byte[] { 1, 2, 3 }, null, 0f, out message, false, false, TraceData.InputAttenuation.Direct));
        Assert.NotEmpty(message);
        Assert.Equal(12.5f, profile.GetValueAt(0));
    }

    [Fact]
    public void PairFrameAbove6GHzCorrectsEachSampleAtItsOwnFrequency()
    {
        var profile = new SignalProfile(7000.0, 40.0, 13);
        byte[] frame = new byte[26];
        for (int i = 0; i < frame.Length; i++) frame[i] = 40;
        Assert.True(profile.TryReadFrame(frame, null, 0f, out string message, false, false, TraceData.InputAttenuation.Direct), message);
        // -20 dBm read, corrected by the steps' own frequencies (7040 and 7480 MHz).
        Assert.Equal(-3f, profile.GetValueAt(1));
        Assert.Equal(-1f, profile.GetValueAt(12));
    }

    [Fact]
    public void TextFramesWithoutTheirPrefixAreRefused()
    {
        // A valid frame starts with a two-character prefix that is a hidden string; the
        // placeholder text is longer, so only the refusal can run here.
        var zeroSpan = new ValueStringParser(3, 100, 433.92);
        Assert.False(zeroSpan.TryParse("xyABC", 0f, TraceData.InputAttenuation.Direct, 433.92));
        var powerMeter = new FieldPointMessage(3, 100, 433.92);
        Assert.False(powerMeter.TryParse("xyABC", 0, 0));
        Assert.Equal(-327.68f, powerMeter.GetSampleValue(0), 2);
    }
}
