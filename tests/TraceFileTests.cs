using System;
using System.IO;
using Xunit;

public class TraceFileTests : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "dorvilor-" + Guid.NewGuid().ToString("N"));

    public TraceFileTests()
    {
        Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    internal static SignalProfile MakeTrace(int seed, DateTime time)
    {
        var levels = new float[112];
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i] = -100f + ((i * 7 + seed * 13) % 60) + 0.25f * (seed % 4);
        }
        return new SignalProfile(2400.0, 0.75, ref levels, time);
    }

    internal static TraceSet MakeHistory(int count)
    {
        var set = new TraceSet(50);
        var start = new DateTime(2026, 5, 1, 10, 0, 0);
        for (int t = 0; t < count; t++)
        {
            SignalProfile trace = MakeTrace(t, start.AddSeconds(t));
            trace.SetCoordinates(41.123456m + t, -3.654321m);
            trace.SetQuality(7);
            Assert.True(set.AddTrace(trace, false, out string log), log);
        }
        return set;
    }

    [Fact]
    public void RfesbRecordingKeepsSamplesLayoutTimesAndTexts()
    {
        string path = Path.Combine(folder, "history.rfesb");
        TraceSet saved = MakeHistory(5);
        Assert.True(saved.SaveToFile(path, "model text", "config text", null, "gps coord", "gps sat", "serial", "firmware"));

        var loaded = new TraceSet(50);
        Assert.True(loaded.LoadFile(path, out string message, out ushort valid), message);
        Assert.Equal(4, loaded.GetLastIndex());
        FileHeader header = loaded.GetHeader();
        Assert.Equal("model text", header.Title);
        Assert.Equal("config text", header.ConfigText);
        Assert.Equal("gps coord", header.Notes);
        Assert.Equal("gps sat", header.PositionInfo);
        Assert.Equal("serial", header.UserField1);
        Assert.Equal("firmware", header.UserField2);
        Assert.True(header.HasMetadata);
        for (ushort t = 0; t < 5; t++)
        {
            SignalProfile expected = MakeTrace(t, DateTime.MinValue);
            SignalProfile actual = loaded.GetTrace(t);
            Assert.Equal(2400.0, actual.GetStart(), 3);
            Assert.Equal(0.75, actual.GetStep(), 5);
            Assert.Equal(112, actual.GetLength());
            for (ushort i = 0; i < 112; i++)
            {
                Assert.Equal(expected.GetValueAt(i), actual.GetValueAt(i));
            }
            Assert.Equal(saved.GetTrace(t).GetTimestamp().ToUniversalTime(), actual.GetTimestamp().ToUniversalTime());
            Assert.Equal(7, actual.GetQuality());
        }
    }

    [Fact]
    public void DamagedRfesbRecordingIsRefusedForItsCrc()
    {
        string path = Path.Combine(folder, "damaged.rfesb");
        Assert.True(MakeHistory(3).SaveToFile(path, "model text", "config text", null, "gps coord", "gps sat", "serial", "firmware"));
        byte[] bytes = File.ReadAllBytes(path);
        int at = System.Text.Encoding.ASCII.GetString(bytes).IndexOf("model text", StringComparison.Ordinal);
        bytes[at] = (byte)'M';
        File.WriteAllBytes(path, bytes);

        Assert.False(new TraceSet(50).LoadFile(path, out string message, out ushort valid));
        Assert.Contains(ObfuscatedStringCache.GetString(667389364), message);
    }

    [Fact]
    public void LegacyWritersStoreTheirHeaderAndGzipPayload()
    {
        // The legacy readers need the version tag, whose number format is a hidden string, so
        // only the writers run here: their header fields and gzip payload are read back directly.
        string path = Path.Combine(folder, "legacy.bin");
        TraceSet set = MakeHistory(3);
        Assert.True(set.SaveBinary(path, "title", "description", null, "notes", "position"));
        using (var reader = new BinaryReader(File.OpenRead(path)))
        {
            Assert.Equal(BoundedRecordList.GetDefaultVersionTag(), reader.ReadString());
            Assert.Equal(1, reader.ReadUInt16());
            Assert.Equal(2400.0, reader.ReadDouble());
            Assert.Equal(0.75, reader.ReadDouble());
            Assert.Equal(3u, reader.ReadUInt32());
            Assert.Equal(112, reader.ReadUInt16());
            Assert.Equal(new[] { "description", "title", "notes", "position" }, new[] { reader.ReadString(), reader.ReadString(), reader.ReadString(), reader.ReadString() });
            reader.ReadInt32();
            int compressedLength = reader.ReadInt32();
            var payload = new BinaryReader(new System.IO.Compression.GZipStream(new MemoryStream(reader.ReadBytes(compressedLength)), System.IO.Compression.CompressionMode.Decompress));
            for (ushort t = 0; t < 3; t++)
            {
                for (int text = 0; text < 3; text++)
                {
                    payload.ReadBytes(payload.ReadInt32());
                }
                for (ushort i = 0; i < 112; i++)
                {
                    Assert.Equal(set.GetTrace(t).GetValueAt(i), (float)payload.ReadDouble());
                }
            }
        }

        var recording = new SignalRecording(10);
        var point = new FieldPointMessage(-42.5f, 433.92);
        recording.Add(point);
        Assert.True(recording.SaveRecording(BoundedRecordList.FileVersion.PowerMeter, path, "report", "status", null, "coordinates", "quality"));
        using (var reader = new BinaryReader(File.OpenRead(path)))
        {
            Assert.Equal(BoundedRecordList.GetDefaultVersionTag(), reader.ReadString());
            Assert.Equal((ushort)BoundedRecordList.FileVersion.PowerMeter, reader.ReadUInt16());
            Assert.Equal(433.92, reader.ReadDouble());
        }
    }

    [Fact]
    public void HistoryStatisticsAndBlockCompression()
    {
        var set = new TraceSet(10);
        float[][] levels = { new[] { -10f, -50f, -30f }, new[] { -20f, -40f, -35f }, new[] { -60f, -45f, -5f } };
        for (int t = 0; t < levels.Length; t++)
        {
            float[] copy = (float[])levels[t].Clone();
            Assert.True(set.AddTrace(new SignalProfile(100.0, 1.0, ref copy, DateTime.Now), false, out string log), log);
        }
        SignalProfile average = set.AverageTrace(0, 2), max = set.MaxTrace(0, 2), min = set.MinTrace(0, 2, 0, 0), median = set.MedianTrace(0, 2);
        Assert.Equal(new[] { -30f, -45f, -23.33f }, new[] { average.GetValueAt(0), average.GetValueAt(1), average.GetValueAt(2) });
        Assert.Equal(new[] { -10f, -40f, -5f }, new[] { max.GetValueAt(0), max.GetValueAt(1), max.GetValueAt(2) });
        Assert.Equal(new[] { -60f, -50f, -35f }, new[] { min.GetValueAt(0), min.GetValueAt(1), min.GetValueAt(2) });
        Assert.Equal(new[] { -20f, -45f, -30f }, new[] { median.GetValueAt(0), median.GetValueAt(1), median.GetValueAt(2) });

        Assert.True(set.CompressTraces(out string compressLog, 0, 4096, true, true, true), compressLog);
        Assert.Equal(0, set.CountUncompressed(0));
        SignalProfile released = set.GetTrace(1);
        Assert.True(set.DecompressTrace(released, true, out string decompressLog), decompressLog);
        Assert.Equal(new[] { -20f, -40f, -35f }, new[] { released.GetValueAt(0), released.GetValueAt(1), released.GetValueAt(2) });
    }
}
