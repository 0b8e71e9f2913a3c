/*
 * Writes a set of captured traces to a chunked binary file and reads one back into a trace set.
 * ExportRecording first compresses the traces into blocks. It then writes a fixed file header
 * followed by HEAD, optional INFO and SWPX chunks, one TILE chunk per block, a DIR chunk listing
 * the tiles and an FTR chunk. A single running CRC-32 covers every byte written before the footer,
 * and the footer stores that CRC together with the directory offset. ImportRecording walks the
 * chunks in order, checks that CRC when the footer carries one, and rebuilds the traces from the
 * directory's tile offsets. It then restores per-trace times, positions and quality from SWPX and
 * can decompress the blocks behind the newest traces.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// On disk the file is a 72-byte header and then a sequence of chunks. Each chunk is a 16-byte
/// chunk header, its payload, and zero padding up to the next absolute file offset that is a
/// multiple of 16. All integers are little-endian.
/// </summary>
internal static class RfesFile
{
    // "RFESB\0\0\0"
    private static readonly byte[] FileMagic = new byte[] { 0x52, 0x46, 0x45, 0x53, 0x42, 0x00, 0x00, 0x00 };
    /// <summary>
    /// Supplies the zero bytes for chunk padding. Padding to a 16-byte boundary is at most 15
    /// bytes, so this array is always long enough.
    /// </summary>
    private static readonly byte[] Pad15 = new byte[16];
    /// <summary>
    /// The Unix epoch in UTC. It is the zero point for the millisecond timestamps stored in SWPX.
    /// </summary>
    private static readonly DateTime Origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Writes one chunk and folds its header, payload and padding, in that order, into the running
    /// file CRC. crc2 computes the payload's own checksum for the chunk header, and crc advances
    /// payloadCrc. The order of the updates must match the order of the bytes in the file, because
    /// import recomputes the CRC by reading the file sequentially.
    /// </summary>
    private static void WriteChunk(BinaryWriter bw, Crc32 crc2, Crc32 crc, ref uint payloadCrc, ChunkKind type, ushort flags, byte[] data)
    {
        // A null payload becomes a zero-length chunk: a 16-byte header with length 0 and the
        // checksum of no data.
        if (data == null) data = new byte[0];

        // This per-chunk checksum covers only the payload bytes, not the header or the padding.
        uint cc = crc2.ComputeChecksum(data);
        // Chunk header layout: kind (u32 at 0), flags (u16 at 4), payload length (u32 at 6),
        // payload CRC (u32 at 10), reserved zero (u16 at 14).
        byte[] hdr = new byte[16];
        WriteU32(hdr, 0, (uint)type);
        WriteU16(hdr, 4, flags);
        WriteU32(hdr, 6, (uint)data.Length);
        WriteU32(hdr, 10, cc);
        WriteU16(hdr, 14, 0);

        bw.Write(hdr);
        if (data.Length > 0) bw.Write(data, 0, data.Length);

        // Padding is computed from the absolute stream position, so a chunk that ends at offset
        // 117 gets 11 zero bytes and the next chunk starts at 128. The first chunk starts at 72,
        // which is not a multiple of 16, but every later chunk starts on a boundary.
        long next = bw.BaseStream.Position;
        int pad16 = (int)(((next + 15) & ~15L) - next);
        if (pad16 > 0) bw.Write(Pad15, 0, pad16);

        // The padding bytes are part of the CRC as well. Import checks the CRC over every byte
        // from offset 0 up to the footer.
        UpdateCrc(ref payloadCrc, crc, hdr, 0, hdr.Length);
        if (data.Length > 0) UpdateCrc(ref payloadCrc, crc, data, 0, data.Length);
        if (pad16 > 0) UpdateCrc(ref payloadCrc, crc, Pad15, 0, pad16);
    }

    /// <summary>
    /// Chains a buffer into a running CRC. ComputeChecksum takes the raw register and returns the
    /// final value XORed with 0xFFFFFFFF, so XORing the stored value again restores the register.
    /// Starting from payloadCrc = 0 gives the standard initial register 0xFFFFFFFF, and the result
    /// after any number of calls equals one CRC over all the bytes joined together.
    /// </summary>
    private static void UpdateCrc(ref uint payloadCrc, Crc32 crc2, byte[] buf, int off, int count)
    {
        payloadCrc = crc2.ComputeChecksum(buf, off, count, payloadCrc ^ 0xFFFFFFFFu);
    }

    /// <summary>
    /// Appends a line to the verbose log. It does nothing when sb is null, which is how non-verbose
    /// runs skip logging at no cost.
    /// </summary>
    private static void Trace(StringBuilder sb, string s)
    {
        if (sb != null) sb.AppendLine(s);
    }

    /// <summary>
    /// Sets summary for a failed import and always returns false, so callers can write return
    /// Fail(...). In verbose mode the message is added to the log and the whole log is returned.
    /// Otherwise only the short message is returned.
    /// </summary>
    private static bool Fail(StringBuilder sb, bool verbose, string short_, out string summary)
    {
        if (verbose)
        {
            if (sb != null) sb.AppendLine(short_);
            summary = (sb != null ? sb.ToString() : short_);
        }
        else summary = short_;
        return false;
    }

    /// <summary>
    /// Pads the enum name to five characters so chunk rows in the log line up.
    /// </summary>
    private static string ChunkLabel(ChunkKind t)
    {
        return t.ToString().PadRight(5);
    }

    /// <summary>
    /// Converts a byte count to kilobytes (divides by 1024) and formats it with a fixed format
    /// string for log output.
    /// </summary>
    private static string KB(long bytes) { return (bytes / 1024.0).ToString(ObfuscatedStringCache.GetString(667386995)); }

    /// <summary>
    /// Checks only the first five magic bytes. The three trailing bytes of FileMagic are not
    /// compared, so any values there are accepted.
    /// </summary>
    private static bool MagicMatch(byte[] g)
    {
        if (g == null || g.Length < 5) return false;
        return g[0] == (byte)'R' && g[1] == (byte)'F' && g[2] == (byte)'E'
            && g[3] == (byte)'S' && g[4] == (byte)'B';
    }

    /// <summary>
    /// Converts Stopwatch ticks to microseconds. With a frequency of 10,000,000 ticks per second,
    /// 25 ticks gives 25 × 0.1 = 2.5, which truncates to 2.
    /// </summary>
    private static long TicksToUs(long ticks)
    {
        return (long)(ticks * (1000000.0 / Stopwatch.Frequency));
    }

    /// <summary>
    /// Writes zero bytes until the stream position is a multiple of 16 and returns how many were
    /// written. Here + binds tighter than &amp;, so position 37 gives (52 &amp; ~15) − 37 = 48 − 37
    /// = 11 bytes.
    /// </summary>
    private static long PadStreamTo16(BinaryWriter bw)
    {
        long current = bw.BaseStream.Position;
        int pad = (int)((current + 15 & ~15L) - current);
        if (pad > 0)
            bw.Write(new byte[pad], 0, pad);
        return pad;
    }

    /// <summary>
    /// Reads the 16-byte chunk header in the layout WriteChunk writes. It throws if the stream ends
    /// before all 16 bytes are read.
    /// </summary>
    private static ChunkHeader ReadChunkHeader(BinaryReader br)
    {
        byte[] h = br.ReadBytes(16);
        if (h.Length != 16) throw new EndOfStreamException(ObfuscatedStringCache.GetString(667387013));
        return new ChunkHeader {
            Kind          = (ChunkKind)ReadU32(h, 0),
            Flags         = ReadU16(h, 4),
            PayloadLength = ReadU32(h, 6),
            Crc           = ReadU32(h, 10),
            Reserved      = ReadU16(h, 14)
        };
    }

    /// <summary>
    /// Moves the stream to the start of the next chunk using absolute arithmetic from the chunk
    /// start. This makes the result independent of how much of the payload was actually consumed. A
    /// chunk at 96 with a 5-byte payload ends data at 117 and the next chunk starts at 128. The end
    /// is clamped to the file length so a truncated last chunk ends the scan instead of seeking
    /// past the end.
    /// </summary>
    private static void SkipPadTo16(Stream fs, long chunkStart, uint payloadLen)
    {
        long afterData = chunkStart + 16 + payloadLen;
        fs.Position = afterData;
        long padEnd = (afterData + 15) & ~15L;
        if (padEnd > fs.Length) padEnd = fs.Length;
        fs.Position = padEnd;
    }

    /// <summary>
    /// Writes a chunk exactly like WriteChunk but does not update the running file CRC. The footer
    /// is written this way because it holds that CRC, and import only checks bytes before the
    /// footer's start.
    /// </summary>
    private static void WriteDummyChunk(BinaryWriter bw, Crc32 crc2, ChunkKind type, ushort flags, byte[] data)
    {
        if (data == null) data = Array.Empty<byte>();
        uint len = (uint)data.Length;
        uint cc = crc2.ComputeChecksum(data);

        byte[] hdr = new byte[16];
        WriteU32(hdr, 0, (uint)type);
        WriteU16(hdr, 4, flags);
        WriteU32(hdr, 6, len);
        WriteU32(hdr, 10, cc);
        WriteU16(hdr, 14, 0);
        bw.Write(hdr);
        if (len != 0) bw.Write(data, 0, data.Length);
        PadStreamTo16(bw);
    }

    /// <summary>
    /// Takes the axis start and step from trace 0. If trace 0 is missing, it falls back to start 0
    /// and step 0.01.
    /// </summary>
    private static void GetScale(TraceSet traces, out float start, out float step)
    {
        start = 0f;
        step = 0.01f;
        SignalProfile first = traces.GetTrace(0);
        if (first != null)
        {
            start = (float)first.GetStart();
            step = (float)first.GetStep();
        }
    }

    /// <summary>
    /// Builds the 32-byte HEAD payload: sample count (u16), trace count (u16), start and step
    /// (f32), time base and acquisition mode (u32), timestamp (u64 at 20). Bytes 28 to 31 stay zero
    /// and are read back as HeaderReserved.
    /// </summary>
    private static byte[] MakeHead(int sampleCount, ushort traceCount, float start, float step,
        TimeBase timeBase, AcquisitionMode mode, ulong timestampNanos)
    {
        byte[] buf = new byte[32];
        WriteU16(buf, 0, (ushort)sampleCount);
        WriteU16(buf, 2, traceCount);
        WriteF32(buf, 4, start);
        WriteF32(buf, 8, step);
        WriteU32(buf, 12, (uint)timeBase);
        WriteU32(buf, 16, (uint)mode);
        WriteU64(buf, 20, timestampNanos);
        return buf;
    }

    /// <summary>
    /// Decodes the 32-byte HEAD payload written by MakeHead. The first two fields hold the sample
    /// count and the trace count, despite their names.
    /// </summary>
    private static HeaderBlock ReadHeaderBlock(BinaryReader br)
    {
        byte[] p = br.ReadBytes(32);
        if (p.Length != 32) throw new EndOfStreamException(ObfuscatedStringCache.GetString(667387051));
        return new HeaderBlock
        {
            ChannelCount = ReadU16(p, 0),
            ChannelTileCount = ReadU16(p, 2),
            Start = ReadF32(p, 4),
            Step = ReadF32(p, 8),
            TimeBase = (TimeBase)ReadU32(p, 12),
            AcquisitionMode = (AcquisitionMode)ReadU32(p, 16),
            TimestampNanos = ReadU64(p, 20),
            HeaderReserved = ReadU32(p, 28)
        };
    }

    /// <summary>
    /// Reads the fixed 16 bytes (magic, version, flags, header length) and then the rest of the
    /// declared header. It leaves the stream at the first chunk. Failures throw, and
    /// ImportRecording's catch turns them into a false result.
    /// </summary>
    private static FileHeader ReadFileHeader(BinaryReader br, Stream fs, StringBuilder sb)
    {
        byte[] fixedPart = br.ReadBytes(16);
        if (fixedPart.Length != 16) throw new EndOfStreamException(ObfuscatedStringCache.GetString(667387097));

        byte[] magic = new byte[8];
        Buffer.BlockCopy(fixedPart, 0, magic, 0, 8);
        Trace(sb, string.Format(ObfuscatedStringCache.GetString(667387154), fs.Length, Encoding.ASCII.GetString(magic, 0, 5)));
        // The magic is checked after it is logged, so a verbose log still shows what was found in
        // a non-matching file.
        if (!MagicMatch(magic)) throw new FormatException(ObfuscatedStringCache.GetString(667387197));

        ushort version = ReadU16(fixedPart, 8);
        ushort flags = ReadU16(fixedPart, 10);
        uint headerLength = ReadU32(fixedPart, 12);
        // The declared length includes the fixed 16 bytes already read, so anything below 16
        // cannot be valid.
        if (headerLength < 16u)
            throw new FormatException(string.Format(ObfuscatedStringCache.GetString(667387236), headerLength));

        // The checked conversion throws for a declared length above int.MaxValue instead of
        // wrapping. The read is capped at the bytes left in the file, and a shorter result is
        // caught by the next check.
        int restLength = checked((int)headerLength - 16);
        byte[] rest = restLength > 0 ? br.ReadBytes((int)Math.Min(restLength, Math.Max(0L, fs.Length - fs.Position))) : Array.Empty<byte>();
        if (rest.Length != restLength) throw new EndOfStreamException(ObfuscatedStringCache.GetString(667387279));
        // The remainder must hold at least the 16-byte recording id and the 4-byte value after it.
        if (rest.Length < 20) throw new FormatException(ObfuscatedStringCache.GetString(667387307));

        byte[] idBytes = new byte[16];
        Buffer.BlockCopy(rest, 0, idBytes, 0, 16);
        Guid recordingId = new Guid(idBytes);
        // Reads the u32 at file offset 32, where MakeFileHeader stores the chunk count.
        uint seedCrc = ReadU32(rest, 16);
        Trace(sb, string.Format(ObfuscatedStringCache.GetString(667387366), version, flags, headerLength, seedCrc));

        if (version != 1)
            throw new FormatException(ObfuscatedStringCache.GetString(667387447) + version.ToString());

        // A length of 72 is what MakeFileHeader writes. A length of 64 is treated as 72 and the
        // stream jumps to offset 72. Any other length leaves the stream at the declared header
        // end, which is where the reads above already stopped.
        if (headerLength != 72u)
        {
            Trace(sb, string.Format(ObfuscatedStringCache.GetString(667387494), headerLength, 72));
            if (headerLength == 64u)
            {
                Trace(sb, ObfuscatedStringCache.GetString(667387528));
                fs.Position = 72L;
                headerLength = 72u;
            }
            else
            {
                fs.Position = headerLength;
            }
        }

        return new FileHeader { Version = version, Flags = flags, HeaderLength = headerLength, RecordingId = recordingId, SeedCrc = seedCrc };
    }

    /// <summary>
    /// Builds the 72-byte file header: magic, version 1, flags 0, header length 72, a new recording
    /// id at 16, and the chunk count at 32. Bytes 36 to 71 stay zero.
    /// </summary>
    private static byte[] MakeFileHeader(CompressionOptions options, uint chunkCount)
    {
        byte[] buf = new byte[72];
        Buffer.BlockCopy(FileMagic, 0, buf, 0, 8);
        WriteU16(buf, 8, 1);
        WriteU16(buf, 10, 0);
        WriteU32(buf, 12, 72u);
        // Each export gets a fresh random id, so exporting the same traces twice gives different
        // bytes and a different file CRC.
        Buffer.BlockCopy(Guid.NewGuid().ToByteArray(), 0, buf, 16, 16);
        WriteU32(buf, 32, chunkCount);
        return buf;
    }

    /// <summary>
    /// Builds a TILE payload as a 32-byte tile header followed by the block's packed bytes. The
    /// header holds the format, first trace, trace count, sample count, raw length, packed length
    /// and sink.
    /// </summary>
    private static byte[] MakeTilePayload(Block block, SampleFormat format, DataSink sink)
    {
        byte[] head = new byte[32];
        // The tile index field is always written as 0. The directory entry carries the running
        // index instead.
        WriteU32(head, 0, 0u);
        WriteU32(head, 4, (uint)format);
        WriteU32(head, 8, (uint)block.FirstTrace);
        WriteU16(head, 12, (ushort)block.TraceCount);
        WriteU16(head, 14, (ushort)block.SampleCount);
        WriteU32(head, 16, (uint)block.RawLength);
        WriteU32(head, 20, (uint)(block.Data != null ? block.Data.Length : 0));
        WriteU32(head, 24, (uint)sink);
        WriteU32(head, 28, 0u);
        // A block with no data yields a 32-byte payload whose packed length is 0.
        if (block.Data == null || block.Data.Length == 0) return head;

        byte[] payload = new byte[32 + block.Data.Length];
        Buffer.BlockCopy(head, 0, payload, 0, 32);
        Buffer.BlockCopy(block.Data, 0, payload, 32, block.Data.Length);
        return payload;
    }

    /// <summary>
    /// Rebuilds the trace set from the tiles listed in the directory. Every trace first gets an
    /// empty profile with the file's axis. Then each tile's packed block is added to the store, and
    /// its traces are pointed at that block. Samples are cleared, so traces stay compressed until
    /// DecompressTrace is called for them.
    /// </summary>
    private static void LoadTiles(TraceSet traces, FileStream fs, List<TileEntry> entries,
        ushort sampleCount, ushort traceCount, float start, float step)
    {
        // Clears and reallocates the store so that traces from an earlier load cannot mix with
        // this file's traces.
        traces.ResetStore();
        traces.Allocate(traceCount);
        for (int i = 0; i < traceCount; i++)
        {
            SignalProfile profile = new SignalProfile((double)start, (double)step, sampleCount);
            traces.SetTrace((uint)i, profile);
        }

        foreach (TileEntry entry in entries)
        {
            fs.Position = (long)entry.Offset;
            // leaveOpen is true because the FileStream belongs to ImportRecording and is used
            // again after this method returns.
            using (BinaryReader reader = new BinaryReader(fs, Encoding.ASCII, true))
            {
                ChunkHeader chunk = ReadChunkHeader(reader);
                uint index, firstTrace, rawLength, packedLength;
                ushort count, samples;
                SampleFormat format;
                DataSink sink;
                ReadTileHeader(reader, out index, out format, out firstTrace, out count, out samples, out rawLength, out packedLength, out sink);
                // A tile whose sample count differs from HEAD would produce profiles of the wrong
                // length, so the load is aborted.
                if (samples != sampleCount)
                    throw new FormatException(ObfuscatedStringCache.GetString(667387589));
                // Rejects tiles that would address traces beyond the count declared in HEAD.
                if (firstTrace + count > traceCount)
                    throw new FormatException(ObfuscatedStringCache.GetString(667387615));

                // Reads the packed bytes, capped at what remains in the file. A truncated tile
                // therefore yields a shorter block rather than an exception here.
                byte[] data = reader.ReadBytes((int)Math.Min(packedLength, Math.Max(0L, fs.Length - fs.Position)));
                SkipPadTo16(fs, (long)entry.Offset, chunk.PayloadLength);

                Block block = new Block
                {
                    FirstTrace = (int)firstTrace,
                    TraceCount = count,
                    SampleCount = samples,
                    RawLength = (int)rawLength,
                    Data = data
                };
                // Each trace in the tile records which block holds it (SetPeakIndex) and its
                // position inside that block (SetMarkerIndex). Import later relies on GetPeakIndex
                // to decompress each block only once.
                int blockIndex = traces.AddBlock(block);
                for (int j = 0; j < count; j++)
                {
                    SignalProfile profile = traces.GetTrace((ushort)(firstTrace + j));
                    if (profile == null)
                        throw new InvalidOperationException(ObfuscatedStringCache.GetString(667387647));
                    profile.SetPeakIndex(blockIndex);
                    profile.SetMarkerIndex((ushort)j);
                    profile.SetSamples(null);
                }
            }
        }

        traces.OnLoadComplete();
    }

    /// <summary>
    /// Decodes the 32-byte tile header written by MakeTilePayload. It throws if fewer than 32 bytes
    /// remain.
    /// </summary>
    private static void ReadTileHeader(BinaryReader br, out uint index, out SampleFormat format, out uint firstTrace,
        out ushort count, out ushort samples, out uint rawLength, out uint packedLength, out DataSink sink)
    {
        byte[] p = br.ReadBytes(32);
        if (p.Length != 32) throw new EndOfStreamException(ObfuscatedStringCache.GetString(667387681));
        index = ReadU32(p, 0);
        format = (SampleFormat)ReadU32(p, 4);
        firstTrace = ReadU32(p, 8);
        count = ReadU16(p, 12);
        samples = ReadU16(p, 14);
        rawLength = ReadU32(p, 16);
        packedLength = ReadU32(p, 20);
        sink = (DataSink)ReadU32(p, 24);
    }

    /// <summary>
    /// Converts to UTC before subtracting the epoch, so Local and Unspecified times are shifted to
    /// UTC first. Fractional milliseconds are truncated.
    /// </summary>
    private static long ToUnixMillis(DateTime time)
    {
        return (long)(time.ToUniversalTime() - Origin).TotalMilliseconds;
    }

    /// <summary>
    /// Returns a UTC DateTime because Origin is UTC.
    /// </summary>
    private static DateTime FromUnixMillis(long ms)
    {
        return Origin.AddMilliseconds(ms);
    }

    /// <summary>
    /// Maps signed deltas to unsigned-style values so that small magnitudes stay small: 0→0, −1→1,
    /// 1→2, −3→5, 2→4.
    /// </summary>
    private static int ZigZagEncode(int d) { return (d << 1) ^ (d >> 31); }
    /// <summary>
    /// Reverses ZigZagEncode. For 5, (5 &gt;&gt; 1) = 2, and 2 ^ −1 = −3.
    /// </summary>
    private static int ZigZagDecode(int v) { return (int)((uint)v >> 1) ^ -(v & 1); }

    /// <summary>
    /// Compresses with raw DEFLATE (no zlib or gzip wrapper) at optimal level. The output buffer
    /// starts at a third of the input size, with a minimum of 64 bytes.
    /// </summary>
    private static byte[] Deflate(byte[] data)
    {
        using (MemoryStream ms = new MemoryStream(data.Length != 0 ? Math.Max(64, data.Length / 3) : 64))
        {
            // The DeflateStream must be disposed before ToArray so its final block is flushed.
            // leaveOpen keeps the MemoryStream usable after that.
            using (DeflateStream ds = new DeflateStream(ms, CompressionLevel.Optimal, true))
            {
                if (data.Length != 0) ds.Write(data, 0, data.Length);
            }
            return ms.ToArray();
        }
    }

    /// <summary>
    /// Decompresses exactly expectedLength bytes from a slice of data. It throws
    /// EndOfStreamException if the stream yields fewer bytes, or if it still has bytes left after
    /// the expected length.
    /// </summary>
    private static byte[] Inflate(byte[] data, int offset, int length, int expectedLength)
    {
        using (MemoryStream input = new MemoryStream(data, offset, length, false))
        using (DeflateStream ds = new DeflateStream(input, CompressionMode.Decompress, false))
        {
            byte[] result = new byte[expectedLength];
            int total = 0;
            // DeflateStream may return fewer bytes than requested, so the read loops until the
            // target is reached or the stream ends.
            while (total < expectedLength)
            {
                int n = ds.Read(result, total, expectedLength - total);
                if (n <= 0) break;
                total += n;
            }
            // One extra byte beyond the expected length pushes total past it, which the following
            // check turns into an exception.
            if (total == expectedLength && ds.ReadByte() >= 0)
                total++;
            if (total != expectedLength)
                throw new EndOfStreamException(string.Format(ObfuscatedStringCache.GetString(667387734), expectedLength, total));
            return result;
        }
    }

    /// <summary>
    /// Parses a two-part number pair separated by ',', ';' or '|' and returns both values
    /// multiplied by 10^7 and rounded. For example, "12.5;3" gives w = 125000000 and h = 30000000.
    /// It returns false with both outputs zero on empty input, a part count other than two, or a
    /// part that does not parse.
    /// </summary>
    private static bool ParseSize(string text, out int w, out int h)
    {
        w = 0;
        h = 0;
        if (string.IsNullOrWhiteSpace(text)) return false;

        // ';' and '|' are first turned into ',' so one split handles all three separators. Empty
        // pieces are dropped, so "1,,2" still counts as two parts.
        string[] pts = text.Replace(';', ',').Replace('|', ',').Trim().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        if (pts.Length != 2) return false;

        double a;
        // Each part has a fixed substring removed and is parsed with the invariant culture. If
        // that fails, a retry replaces ',' with '.'.
        if (!double.TryParse(pts[0].Trim().Replace(ObfuscatedStringCache.GetString(667408865), string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out a))
        {
            if (!double.TryParse(pts[0].Trim().Replace(ObfuscatedStringCache.GetString(667408865), string.Empty).Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out a))
                return false;
        }

        double b;
        if (!double.TryParse(pts[1].Trim().Replace(ObfuscatedStringCache.GetString(667408865), string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out b))
        {
            if (!double.TryParse(pts[1].Trim().Replace(ObfuscatedStringCache.GetString(667408865), string.Empty).Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out b))
                return false;
        }

        // Scales by 10^7, the same fixed-point scale BuildSwpxPayload uses for coordinates.
        w = (int)Math.Round(a * 1e7);
        h = (int)Math.Round(b * 1e7);
        return true;
    }

    /// <summary>
    /// Stores each value as the zigzagged difference from the one before it, with start as the
    /// value before the first. For [100, 103, 101] with start 0, the deltas are 100, 3, −2 and the
    /// stored values are 200, 6, 3. The result is four bytes per value.
    /// </summary>
    private static byte[] PackDeltas(int[] values, int start)
    {
        int[] encoded = new int[values.Length];
        int prev = start;
        for (int i = 0; i < values.Length; i++)
        {
            encoded[i] = ZigZagEncode(values[i] - prev);
            prev = values[i];
        }
        byte[] raw = new byte[encoded.Length * 4];
        // Copies the int array's memory directly, so the bytes are in the platform's byte order.
        // UnpackDeltas reads them back the same way.
        Buffer.BlockCopy(encoded, 0, raw, 0, raw.Length);
        return raw;
    }

    /// <summary>
    /// Builds the SWPX payload holding per-trace timestamps, positions and quality, each as a
    /// separately deflated slab. The layout is four u16 fields (1, 1, trace count, entry count).
    /// Each entry then has u32 kind, u32 encoding (3 for zigzag deltas, 0 for plain bytes), i64
    /// base, u32 raw size, u32 compressed size, and the compressed bytes. It returns null for other
    /// strategies, an empty set, or when no trace has a time, position or quality.
    /// </summary>
    private static byte[] BuildSwpxPayload(TraceSet traces, ushort traceCount, CompressionMode2 mode)
    {
        // Only the DeltaSplitDeflate strategy produces a payload. Any other strategy means no SWPX
        // chunk is written.
        if (mode != CompressionMode2.DeltaSplitDeflate) return null;
        if (traces == null || traceCount == 0) return null;

        int[] times = new int[traceCount];
        bool haveTimes = false;
        // Times are stored relative to a base. The base is the first trace's time if it is after
        // the year 2000, otherwise the current UTC time.
        DateTime baseTime = DateTime.UtcNow;
        SignalProfile first = traces.GetTrace(0);
        if (first != null)
        {
            DateTime firstTime = first.GetTimestamp();
            if (firstTime.Year > 2000) baseTime = firstTime.ToUniversalTime();
        }
        long baseMs = ToUnixMillis(baseTime);

        for (int i = 0; i < traceCount; i++)
        {
            SignalProfile t = traces.GetTrace((ushort)i);
            if (t != null)
            {
                DateTime dt = t.GetTimestamp();
                // A timestamp in or before the year 2000 counts as missing. Such a trace repeats
                // the previous trace's offset, or gets 0 when it is the first trace.
                if (dt.Year > 2000)
                {
                    long ms = ToUnixMillis(dt.ToUniversalTime()) - baseMs;
                    // Offsets are clamped to the int range, about ±24.8 days in milliseconds,
                    // because slabs hold 32-bit values.
                    if (ms < int.MinValue) ms = int.MinValue;
                    if (ms > int.MaxValue) ms = int.MaxValue;
                    times[i] = (int)ms;
                    haveTimes = true;
                    continue;
                }
            }
            times[i] = i == 0 ? 0 : times[i - 1];
        }

        int[] x = new int[traceCount];
        int[] y = new int[traceCount];
        byte[] quality = new byte[traceCount];
        bool any = false, haveQuality = false;
        int baseX = 0, baseY = 0;

        for (int i = 0; i < traceCount; i++)
        {
            SignalProfile t = traces.GetTrace((ushort)i);
            if (t != null)
            {
                try
                {
                    decimal px, py;
                    if (t.TryGetCoordinates(out px, out py))
                    {
                        // Positions are stored as fixed-point integers at 10^7 per unit, rounded
                        // away from zero. For example, 12.3456789 becomes 123456789.
                        x[i] = (int)decimal.Round(px * 10000000m, 0, MidpointRounding.AwayFromZero);
                        y[i] = (int)decimal.Round(py * 10000000m, 0, MidpointRounding.AwayFromZero);
                        any = true;
                    }
                    // Traces without quality are stored as 255. The quality slab is only written
                    // if at least one trace has a quality value.
                    quality[i] = t.HasQuality() ? t.GetQuality() : (byte)255;
                    if (t.HasQuality()) haveQuality = true;
                }
                catch { }
            }
        }

        // The coordinate base is the first trace's fixed-point value, so the first delta is 0. A
        // first trace without a position gives base 0.
        if (any)
        {
            baseX = x[0];
            baseY = y[0];
        }

        if (!haveTimes && !any && !haveQuality) return null;

        // items and dirX are filled in step, so index i of one belongs to index i of the other
        // when the entries are written below.
        List<byte[]> items = new List<byte[]>(4);
        List<Tuple<uint, uint, long, uint, uint>> dirX = new List<Tuple<uint, uint, long, uint, uint>>();

        if (haveTimes)
        {
            byte[] slab = PackDeltas(times, 0);
            byte[] zSlab = Deflate(slab);
            items.Add(zSlab);
            // The timestamp entry stores the base in milliseconds, while the slab holds offsets
            // from it. PackDeltas starts from 0 here, so the first stored delta is the first
            // offset itself.
            dirX.Add(Tuple.Create(1u, 3u, baseMs, (uint)slab.Length, (uint)zSlab.Length));
        }

        if (any)
        {
            byte[] slab = PackDeltas(x, baseX);
            byte[] zSlab = Deflate(slab);
            items.Add(zSlab);
            dirX.Add(Tuple.Create(2u, 3u, (long)baseX, (uint)slab.Length, (uint)zSlab.Length));
        }

        if (any)
        {
            byte[] slab = PackDeltas(y, baseY);
            byte[] zSlab = Deflate(slab);
            items.Add(zSlab);
            dirX.Add(Tuple.Create(3u, 3u, (long)baseY, (uint)slab.Length, (uint)zSlab.Length));
        }

        if (haveQuality)
        {
            byte[] slab = new byte[traceCount];
            Buffer.BlockCopy(quality, 0, slab, 0, slab.Length);
            byte[] zSlab = Deflate(slab);
            items.Add(zSlab);
            // Quality is one byte per trace and is deflated without delta coding, which is why its
            // encoding field is 0.
            dirX.Add(Tuple.Create(4u, 0u, 0L, (uint)slab.Length, (uint)zSlab.Length));
        }

        // The initial capacity leaves room for the 8-byte preamble and 24-byte entry headers on
        // top of the slabs.
        using (MemoryStream msw = new MemoryStream(64 + TotalSize(items)))
        using (BinaryWriter bw = new BinaryWriter(msw, Encoding.ASCII, true))
        {
            bw.Write((ushort)1);
            bw.Write((ushort)1);
            // traceCount is a ushort, so this overload writes 2 bytes. ParseSwpx requires this
            // field to equal the HEAD trace count.
            bw.Write(traceCount);
            bw.Write((ushort)dirX.Count);

            // Each entry header is immediately followed by its own compressed slab. A reader must
            // therefore use the compressed size to find the next entry.
            for (int i = 0; i < dirX.Count; i++)
            {
                var e = dirX[i];
                byte[] slab = items[i];

                bw.Write(e.Item1);
                bw.Write(e.Item2);
                bw.Write(e.Item3);
                bw.Write(e.Item4);
                bw.Write(e.Item5);
                if (slab.Length != 0) bw.Write(slab);
            }

            return msw.ToArray();
        }
    }

    /// <summary>
    /// Sums the lengths of the compressed slabs. It is used only to size the output buffer.
    /// </summary>
    private static int TotalSize(List<byte[]> comp)
    {
        int rx = 0;
        for (int i = 0; i < comp.Count; i++) rx += comp[i].Length;
        return rx;
    }

    /// <summary>
    /// Reverses PackDeltas. With offsetFirst, the first value is baseValue plus its delta, which
    /// fits coordinates whose first delta is 0. Without it, the first value is the delta alone,
    /// which gives timestamp offsets the caller adds to the base. The slab must be count × 4 bytes,
    /// which ParseSwpx checks before calling.
    /// </summary>
    private static int[] UnpackDeltas(byte[] slab, ushort count, long baseValue, bool offsetFirst)
    {
        int[] raw = new int[count];
        Buffer.BlockCopy(slab, 0, raw, 0, slab.Length);
        int[] values = new int[count];
        int acc = offsetFirst ? (int)baseValue : 0;
        for (int i = 0; i < count; i++)
        {
            int d = ZigZagDecode(raw[i]);
            if (i == 0) acc = offsetFirst ? (int)(baseValue + d) : d;
            else acc += d;
            values[i] = acc;
        }
        return values;
    }

    /// <summary>
    /// Restores per-trace times, positions and quality from a SWPX payload. It quietly returns
    /// without changes if the preamble version or trace count does not match. Entries with an
    /// unknown kind or a size mismatch are skipped using their compressed size. A compressed slab
    /// running past the payload, or a slab that inflates to the wrong size, throws.
    /// </summary>
    private static void ParseSwpx(byte[] swpx, TraceSet traces, ushort traceCount)
    {
        if (swpx == null || swpx.Length < 8 || traces == null || traceCount == 0) return;

        int pos = 0;
        ushort ver        = ReadU16(swpx, pos); pos += 2;
        ushort fixedW     = ReadU16(swpx, pos); pos += 2;
        ushort count      = ReadU16(swpx, pos); pos += 2;
        ushort entryCount = ReadU16(swpx, pos); pos += 2;
        // A payload written for a different trace count is ignored as a whole rather than applied
        // to the wrong traces.
        if (ver != 1 || fixedW != 1 || count != traceCount) return;

        int[] times = null, xs = null, ys = null;
        byte[] quality = null;
        long timeBase = 0;

        for (int e = 0; e < entryCount; e++)
        {
            // Stops when fewer than 24 bytes remain, which is too few for another entry header.
            if (pos + 24 > swpx.Length) break;

            uint kind = ReadU32(swpx, pos); pos += 4;
            // The encoding field is read past without being checked. The kind alone decides how
            // the slab is decoded.
            ReadU32(swpx, pos); pos += 4;
            long baseVal = (long)ReadU64(swpx, pos); pos += 8;
            uint rawSize = ReadU32(swpx, pos); pos += 4;
            uint compSize = ReadU32(swpx, pos); pos += 4;
            // The check is done in unsigned arithmetic, so a compressed size near uint.MaxValue
            // cannot pass it.
            if ((uint)(swpx.Length - pos) < compSize)
                throw new EndOfStreamException(ObfuscatedStringCache.GetString(667387781));

            int expectedSize;
            switch ((SwpxEntryKind)kind)
            {
                case SwpxEntryKind.Timestamps:
                case SwpxEntryKind.CoordX:
                case SwpxEntryKind.CoordY:
                    expectedSize = traceCount * 4;
                    break;
                case SwpxEntryKind.Quality:
                    expectedSize = traceCount;
                    break;
                default:
                    expectedSize = -1;
                    break;
            }
            // Skipping by the compressed size keeps the position on the next entry header even for
            // entries this reader does not use.
            if (expectedSize < 0 || rawSize != (uint)expectedSize)
            {
                pos += (int)compSize;
                continue;
            }

            // Inflate also rejects slabs that decompress to more than expectedSize bytes.
            byte[] slab = Inflate(swpx, pos, (int)compSize, expectedSize);
            pos += (int)compSize;

            switch ((SwpxEntryKind)kind)
            {
                case SwpxEntryKind.Timestamps:
                    // Timestamps are offsets from baseVal, so they are unpacked without the base
                    // and the base is added per trace below.
                    if ((int)rawSize != traceCount * 4) continue;
                    times = UnpackDeltas(slab, traceCount, baseVal, false);
                    timeBase = baseVal;
                    break;
                case SwpxEntryKind.CoordX:
                    if ((int)rawSize != traceCount * 4) continue;
                    xs = UnpackDeltas(slab, traceCount, baseVal, true);
                    break;
                case SwpxEntryKind.CoordY:
                    if ((int)rawSize != traceCount * 4) continue;
                    ys = UnpackDeltas(slab, traceCount, baseVal, true);
                    break;
                case SwpxEntryKind.Quality:
                    if (rawSize == traceCount)
                    {
                        quality = new byte[traceCount];
                        Buffer.BlockCopy(slab, 0, quality, 0, slab.Length);
                    }
                    break;
            }
        }

        for (int i = 0; i < traceCount; i++)
        {
            SignalProfile t = traces.GetTrace((ushort)i);
            if (t == null) continue;

            if (times != null) t.SetTimestamp(FromUnixMillis(timeBase + times[i]));
            // Positions are applied only when both axes were present. They are passed as
            // invariant-culture text, joined by a fixed separator, to ParseCoordinates.
            if (xs != null && ys != null)
            {
                double px = xs[i] / 1e7;
                double py = ys[i] / 1e7;
                t.ParseCoordinates(px.ToString(CultureInfo.InvariantCulture) + ObfuscatedStringCache.GetString(667406277) + py.ToString(CultureInfo.InvariantCulture));
            }
            if (quality != null) t.ParseQuality(((int)quality[i]).ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Little-endian read, matching WriteU16. The ReadU32, WriteU32, ReadU64 and WriteU64 helpers
    /// below follow the same byte order.
    /// </summary>
    private static ushort ReadU16(byte[] a, int i) { return (ushort)(a[i] | (a[i + 1] << 8)); }
    private static uint ReadU32(byte[] a, int i)
    {
        return (uint)(a[i] | (a[i + 1] << 8) | (a[i + 2] << 16) | (a[i + 3] << 24));
    }

    private static void WriteU16(byte[] a, int i, ushort v) { a[i] = (byte)(v); a[i + 1] = (byte)(v >> 8); }
    private static void WriteU32(byte[] a, int i, uint v)
    {
        a[i] = (byte)(v); a[i + 1] = (byte)(v >> 8); a[i + 2] = (byte)(v >> 16); a[i + 3] = (byte)(v >> 24);
    }

    private static ulong ReadU64(byte[] a, int i) { return ((ulong)ReadU32(a, i)) | (((ulong)ReadU32(a, i + 4)) << 32); }
    /// <summary>
    /// Floats are stored in little-endian order. On big-endian hosts the bytes are reversed before
    /// conversion, matching WriteF32.
    /// </summary>
    private static float ReadF32(byte[] a, int i)
    {
        if (BitConverter.IsLittleEndian) return BitConverter.ToSingle(a, i);
        byte[] t = new byte[4]; Buffer.BlockCopy(a, i, t, 0, 4); Array.Reverse(t);
        return BitConverter.ToSingle(t, 0);
    }

    private static void WriteU64(byte[] a, int i, ulong v) { WriteU32(a, i, (uint)(v & 0xFFFFFFFFul)); WriteU32(a, i + 4, (uint)(v >> 32)); }
    private static void WriteF32(byte[] a, int i, float v)
    {
        byte[] t = BitConverter.GetBytes(v);
        if (!BitConverter.IsLittleEndian) Array.Reverse(t);
        Buffer.BlockCopy(t, 0, a, i, 4);
    }

    /// <summary>
    /// Returns true only when the path names an existing file of at least 8 bytes whose first five
    /// bytes match the magic. Any I/O or access exception returns false.
    /// </summary>
    public static bool IsRfesFile(string path)
    {
        if (string.IsNullOrWhiteSpace(path)) return false;
        try
        {
            if (!File.Exists(path)) return false;
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (fs.Length < 8L) return false;
                byte[] magic = new byte[8];
                if (fs.Read(magic, 0, 8) != 8) return false;
                return MagicMatch(magic);
            }
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Compresses the traces, then writes the whole file in one pass and returns true with an
    /// optional verbose log. Empty traces, no blocks or no sample count return false, with a
    /// message only in verbose mode. Exceptions return false with the exception message, or with
    /// the full exception and the log in verbose mode. The header object supplied by the traces, by
    /// options.History or newly created is modified with the sample count, trace count, axis and
    /// SWPX settings.
    /// </summary>
    public static bool ExportRecording(string path, TraceSet traces, CompressionOptions options, bool verbose, out string info)
    {
        StringBuilder sb = verbose ? new StringBuilder() : null;
        info = string.Empty;
        if (options == null) options = new CompressionOptions();

        // global::FileHeader is the caller-visible header type. It is a different type from this
        // class's private FileHeader struct.
        global::FileHeader header = traces != null ? traces.GetHeader() : null;
        if (header == null) header = options.History ?? new global::FileHeader();

        long rawTotal = 0L;
        long packedTotal = 0L;
        int tileCount = 0;
        long compressUs = 0L;
        long writeUs = 0L;

        try
        {
            if (traces == null || traces.GetLastIndex() < 0)
            {
                info = verbose ? ObfuscatedStringCache.GetString(667387801) : string.Empty;
                return false;
            }

            Stopwatch compressWatch = Stopwatch.StartNew();
            string compressInfo;
            // Compression runs first because the blocks written as tiles come from the trace set's
            // compressed store.
            traces.CompressTraces(out compressInfo, 0, options.BufferSize, false, false, true);
            compressWatch.Stop();
            compressUs += TicksToUs(compressWatch.ElapsedTicks);
            Trace(sb, ObfuscatedStringCache.GetString(667387835));

            List<Block> blocks = traces.GetBlocksCopy();
            if (blocks == null || blocks.Count == 0)
            {
                info = verbose ? ObfuscatedStringCache.GetString(667387896) : string.Empty;
                return false;
            }

            ushort sampleCount;
            if (!traces.TryGetSampleCount(out sampleCount) || sampleCount == 0)
            {
                info = verbose ? ObfuscatedStringCache.GetString(667387951) : string.Empty;
                return false;
            }

            float start, step;
            GetScale(traces, out start, out step);
            // The trace count is the last index plus one and is stored as 16 bits.
            ushort traceCount = (ushort)(traces.GetLastIndex() + 1);
            header.SampleCount = sampleCount;
            header.TraceCount = traceCount;
            header.Start = start;
            header.Step = step;
            Trace(sb, string.Format(ObfuscatedStringCache.GetString(667387978), sampleCount, traceCount, start, step, blocks.Count));
            Trace(sb, string.Format(ObfuscatedStringCache.GetString(667388069), options.BufferSize / 1024, options.SweepMode, options.Destination, options.Enabled, options.Strategy));

            byte[] swpx = null;
            // When compression options are disabled, no SWPX chunk is written, even if traces have
            // times or positions.
            if (options.Enabled)
            {
                swpx = BuildSwpxPayload(traces, traceCount, options.Strategy);
                Trace(sb, ObfuscatedStringCache.GetString(667388137) + (swpx != null
                    ? string.Format(ObfuscatedStringCache.GetString(667388168), KB(swpx.Length), options.Strategy)
                    : ObfuscatedStringCache.GetString(667388155)));
            }
            header.HasSwpx = swpx != null && swpx.Length != 0;
            header.SwpxMode = header.HasSwpx ? options.Strategy : header.SwpxMode;

            Stopwatch writeWatch = Stopwatch.StartNew();
            // FileMode.Create truncates an existing file. The 64 KB buffer batches the many small
            // header writes.
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read, 65536, FileOptions.None))
            using (BinaryWriter bw = new BinaryWriter(fs, Encoding.ASCII))
            {
                byte[] infoPayload = BuildInfoPayload(header);
                bool hasInfo = infoPayload != null && infoPayload.Length != 0;
                bool hasSwpx = swpx != null && swpx.Length != 0;
                // The count covers HEAD, an optional INFO, an optional SWPX, one TILE per block,
                // DIR and FTR. It must be known before any chunk is written because it goes into
                // the file header.
                uint chunkTotal = 1u + (hasInfo ? 1u : 0u) + (hasSwpx ? 1u : 0u) + (uint)blocks.Count + 1u + 1u;

                Crc32 payloadCrcCalc = new Crc32();
                Crc32 chunkCrcCalc = new Crc32();
                // Zero means nothing has been hashed yet. UpdateCrc turns it into the initial
                // register 0xFFFFFFFF.
                uint payloadCrc = 0u;

                byte[] fileHeader = MakeFileHeader(options, chunkTotal);
                bw.Write(fileHeader);
                // The file header is part of the CRC, so the import check starting at offset 0
                // covers it too.
                UpdateCrc(ref payloadCrc, payloadCrcCalc, fileHeader, 0, fileHeader.Length);
                Trace(sb, string.Format(ObfuscatedStringCache.GetString(667388207), 72, chunkTotal));

                // Zero values in the header mean unset. The time base then defaults to
                // Nanoseconds, and the mode to Gc when SWPX is present and to Se otherwise.
                TimeBase timeBase = header.TimeBase != default(TimeBase) ? header.TimeBase : TimeBase.Nanoseconds;
                AcquisitionMode acquisition = header.AcquisitionMode != default(AcquisitionMode)
                    ? header.AcquisitionMode
                    : (header.HasSwpx ? AcquisitionMode.Gc : AcquisitionMode.Se);
                long timestamp;
                // With no stored timestamp, the export time is used in nanoseconds since the
                // epoch, at millisecond resolution.
                if (header.TimestampNanos == 0ul)
                    timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1000000L;
                else
                    timestamp = (long)header.TimestampNanos;

                byte[] head = MakeHead(sampleCount, traceCount, start, step, timeBase, acquisition, (ulong)timestamp);
                long headPos = fs.Position;
                WriteChunk(bw, chunkCrcCalc, payloadCrcCalc, ref payloadCrc, ChunkKind.HEAD, 1, head);
                long headLen = fs.Position - headPos;
                Trace(sb, string.Format(ObfuscatedStringCache.GetString(667388267), ChunkLabel(ChunkKind.HEAD), head.Length, headPos, headLen));

                if (hasInfo)
                {
                    long infoPos = fs.Position;
                    WriteChunk(bw, chunkCrcCalc, payloadCrcCalc, ref payloadCrc, ChunkKind.INFO, 1, infoPayload);
                    long infoLen = fs.Position - infoPos;
                    Trace(sb, string.Format(ObfuscatedStringCache.GetString(667388267), ChunkLabel(ChunkKind.INFO), infoPayload.Length, infoPos, infoLen));
                }

                if (hasSwpx)
                {
                    long swpxPos = fs.Position;
                    WriteChunk(bw, chunkCrcCalc, payloadCrcCalc, ref payloadCrc, ChunkKind.SWPX, 1, swpx);
                    long swpxLen = fs.Position - swpxPos;
                    Trace(sb, string.Format(ObfuscatedStringCache.GetString(667388267), ChunkLabel(ChunkKind.SWPX), swpx.Length, swpxPos, swpxLen));
                }

                // Tile offsets and lengths are recorded as each chunk is written, so the directory
                // can point straight at them. Flags receives the block's sample count and
                // StartSample its first trace.
                List<TileEntry> entries = new List<TileEntry>(blocks.Count);
                Trace(sb, string.Format(ObfuscatedStringCache.GetString(667388324), blocks.Count));
                uint index = 0u;
                foreach (Block block in blocks)
                {
                    byte[] tile = MakeTilePayload(block, options.SweepMode, options.Destination);
                    long tilePos = fs.Position;
                    WriteChunk(bw, chunkCrcCalc, payloadCrcCalc, ref payloadCrc, ChunkKind.TILE, 1, tile);
                    long tileLen = fs.Position - tilePos;
                    entries.Add(new TileEntry
                    {
                        Index = index,
                        Format = options.SweepMode,
                        StartSample = (uint)block.FirstTrace,
                        TraceCount = (ushort)block.TraceCount,
                        Flags = (ushort)block.SampleCount,
                        Offset = (ulong)tilePos,
                        Length = (ulong)tileLen
                    });
                    rawTotal += block.RawLength;
                    packedTotal += tile.Length;
                    tileCount++;
                    Trace(sb, string.Format(ObfuscatedStringCache.GetString(667388357), ChunkLabel(ChunkKind.TILE), index,
                        block.FirstTrace, block.TraceCount, block.SampleCount, block.RawLength, tile.Length, tilePos, tileLen));
                    index++;
                }

                // The directory is written after all tiles, because it needs their offsets. Its
                // own offset is kept for the footer.
                byte[] dir = BuildDirPayload(entries);
                long dirPos = fs.Position;
                WriteChunk(bw, chunkCrcCalc, payloadCrcCalc, ref payloadCrc, ChunkKind.DIR, 1, dir);
                long dirLen = fs.Position - dirPos;
                Trace(sb, string.Format(ObfuscatedStringCache.GetString(667388427), ChunkLabel(ChunkKind.DIR), entries.Count, dirPos, dirLen));

                // The footer is built from the CRC of everything written so far, so it must come
                // last. WriteDummyChunk keeps its bytes out of that CRC.
                byte[] ftr = MakeFtr((ulong)dirPos, payloadCrc);
                long ftrPos = fs.Position;
                WriteDummyChunk(bw, chunkCrcCalc, ChunkKind.FTR, 1, ftr);
                long ftrLen = fs.Position - ftrPos;
                Trace(sb, string.Format(ObfuscatedStringCache.GetString(667388485), ChunkLabel(ChunkKind.FTR), ftr.Length, ftrPos, ftrLen));

                // Both flushes happen inside the using block so the write time includes pushing
                // the data to the file.
                bw.Flush();
                fs.Flush();
                writeWatch.Stop();
                writeUs += TicksToUs(writeWatch.ElapsedTicks);
            }

            if (verbose)
            {
                Trace(sb, ObfuscatedStringCache.GetString(667388535));
                Trace(sb, ObfuscatedStringCache.GetString(667388598));
                Trace(sb, string.Format(ObfuscatedStringCache.GetString(667388610), tileCount, KB(rawTotal), KB(packedTotal),
                    rawTotal > 0L ? (double)packedTotal / (double)rawTotal : 0d));
                Trace(sb, string.Format(ObfuscatedStringCache.GetString(667388674), compressUs, writeUs, compressUs + writeUs));
            }

            info = verbose ? sb.ToString() : string.Empty;
            return true;
        }
        catch (Exception ex)
        {
            // Non-verbose callers get only the message. Verbose callers also get the stack trace
            // and the log collected up to the failure.
            if (!verbose)
                info = ex.Message;
            else
                info = ObfuscatedStringCache.GetString(667388749) + ex.ToString() + Environment.NewLine + (sb != null ? sb.ToString() : null);
            return false;
        }
    }

    /// <summary>
    /// Reads a file into traces and returns true with an optional log. decompressLast greater than
    /// zero decompresses the blocks holding that many of the newest traces. The header with INFO
    /// and HEAD values is set on the trace set only on success. Missing HEAD, missing directory or
    /// a CRC mismatch return false through Fail. Exceptions return false with the message, or the
    /// full exception in verbose mode. The trace set may already have been reset when a later step
    /// fails.
    /// </summary>
    public static bool ImportRecording(string path, TraceSet traces, bool verbose, out string info, int decompressLast)
    {
        StringBuilder sb = verbose ? new StringBuilder() : null;
        info = string.Empty;
        global::FileHeader header = new global::FileHeader();

        int chunkCount = 0;
        int dirCount = 0;
        long storedTotal = 0L;
        long rawTotal = 0L;
        long packedTotal = 0L;
        int decompressed = 0;
        string model = null;
        string config = null;
        string gpsCoord = null;
        string gpsSat = null;
        string serial = null;
        string firmware = null;
        ushort fileDataType = 0;
        uint expectedCrc = 0u;
        // Stays −1 when the file has no footer, which turns off the CRC check below.
        long ftrPos = -1L;

        try
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (BinaryReader br = new BinaryReader(fs, Encoding.ASCII))
            {
                // ReadFileHeader leaves the stream at the first chunk. Chunks after that are read
                // sequentially.
                FileHeader fileHeader = ReadFileHeader(br, fs, sb);
                Trace(sb, string.Format(ObfuscatedStringCache.GetString(667387366), fileHeader.Version, fileHeader.Flags, fileHeader.HeaderLength, fileHeader.SeedCrc));
                if (fileHeader.Version != 1)
                    return Fail(sb, verbose, ObfuscatedStringCache.GetString(667387447) + fileHeader.Version.ToString(), out info);

                HeaderBlock head = default(HeaderBlock);
                bool haveHead = false;
                List<TileEntry> entries = null;
                byte[] swpx = null;
                long dirPos = -1L;

                // Every branch ends by moving to the next chunk boundary computed from chunkStart.
                // A payload that is read only partly or read too far therefore cannot misalign the
                // scan. TILE chunks fall through to the default case here and are read later
                // through the directory.
                while (fs.Position < fs.Length)
                {
                    long chunkStart = fs.Position;
                    ChunkHeader chunk = ReadChunkHeader(br);
                    chunkCount++;
                    // The payload length is used only for skipping and is not checked against the
                    // file length at this point.
                    long afterPayload = fs.Position + chunk.PayloadLength;

                    switch (chunk.Kind)
                    {
                        case ChunkKind.HEAD:
                            // HEAD is used only with flags 1 and at least 32 payload bytes. Any
                            // other HEAD is skipped. If several usable HEAD chunks appear, the
                            // last one wins.
                            if (chunk.Flags == 1 && chunk.PayloadLength >= 32u)
                            {
                                head = ReadHeaderBlock(br);
                                haveHead = true;
                                header.SampleCount = head.ChannelCount;
                                header.TraceCount = head.ChannelTileCount;
                                header.Start = head.Start;
                                header.Step = head.Step;
                                header.TimeBase = head.TimeBase;
                                header.AcquisitionMode = head.AcquisitionMode;
                                header.TimestampNanos = head.TimestampNanos;
                                Trace(sb, string.Format(ObfuscatedStringCache.GetString(667388772), head.ChannelCount, head.ChannelTileCount,
                                    head.Start, head.Step, head.TimeBase, head.AcquisitionMode));
                                // Bytes beyond the 32-byte block are skipped. SkipPadTo16 then
                                // sets the final position regardless.
                                long extra = chunk.PayloadLength - 32u;
                                if (extra > 0L) fs.Position += extra;
                            }
                            else
                            {
                                fs.Position = afterPayload;
                            }
                            SkipPadTo16(fs, chunkStart, chunk.PayloadLength);
                            break;

                        case ChunkKind.SWPX:
                            {
                                // The raw SWPX payload is kept and decoded only after the tiles
                                // are loaded, because it updates the traces that LoadTiles
                                // creates. Its second u16 is taken as the compression mode.
                                swpx = br.ReadBytes((int)Math.Min(chunk.PayloadLength, Math.Max(0L, fs.Length - fs.Position)));
                                header.HasSwpx = swpx != null && swpx.Length != 0;
                                ushort swpxVersion = 0;
                                ushort swpxMode = 0;
                                if (header.HasSwpx && swpx.Length >= 4)
                                {
                                    swpxVersion = ReadU16(swpx, 0);
                                    swpxMode = ReadU16(swpx, 2);
                                    header.SwpxMode = (CompressionMode2)swpxMode;
                                }
                                Trace(sb, string.Format(ObfuscatedStringCache.GetString(667388841), swpxVersion, (CompressionMode2)swpxMode, swpx != null ? swpx.Length : 0));
                                SkipPadTo16(fs, chunkStart, chunk.PayloadLength);
                                break;
                            }

                        case ChunkKind.DIR:
                            // A DIR chunk found during the scan is used directly. ReadDirTiles
                            // throws if its length is not a multiple of 32.
                            entries = ReadDirTiles(br, chunk.PayloadLength);
                            dirCount = entries.Count;
                            SkipPadTo16(fs, chunkStart, chunk.PayloadLength);
                            Trace(sb, string.Format(ObfuscatedStringCache.GetString(667388892), dirCount));
                            break;

                        case ChunkKind.INFO:
                            // INFO fields with a bad CRC are left null, and the null values are
                            // stored in the header as empty strings.
                            ParseInfoPayload(br.ReadBytes((int)Math.Min(chunk.PayloadLength, Math.Max(0L, fs.Length - fs.Position))), out model, out config, out gpsCoord, out gpsSat,
                                out fileDataType, sb, out serial, out firmware);
                            Trace(sb, ObfuscatedStringCache.GetString(667388912));
                            Trace(sb, ObfuscatedStringCache.GetString(667388937) + (model ?? string.Empty) + ObfuscatedStringCache.GetString(667412218));
                            Trace(sb, ObfuscatedStringCache.GetString(667388974) + (config ?? string.Empty) + ObfuscatedStringCache.GetString(667412218));
                            Trace(sb, ObfuscatedStringCache.GetString(667388995) + (gpsCoord ?? string.Empty) + ObfuscatedStringCache.GetString(667412218));
                            Trace(sb, ObfuscatedStringCache.GetString(667389024) + (gpsSat ?? string.Empty) + ObfuscatedStringCache.GetString(667412218));
                            Trace(sb, ObfuscatedStringCache.GetString(667389061) + (serial ?? string.Empty) + ObfuscatedStringCache.GetString(667412218));
                            Trace(sb, ObfuscatedStringCache.GetString(667389082) + (firmware ?? string.Empty) + ObfuscatedStringCache.GetString(667412218));
                            Trace(sb, string.Format(ObfuscatedStringCache.GetString(667389119), fileDataType));
                            header.ModelText = model ?? string.Empty;
                            header.ConfigurationText = config ?? string.Empty;
                            header.GpsCoord = gpsCoord ?? string.Empty;
                            header.GpsSat = gpsSat ?? string.Empty;
                            header.SerialNumber = serial ?? string.Empty;
                            header.FirmwareVersion = firmware ?? string.Empty;
                            header.FileDataType = fileDataType;
                            SkipPadTo16(fs, chunkStart, chunk.PayloadLength);
                            break;

                        case ChunkKind.FTR:
                            {
                                ulong dirStart;
                                uint crc, reserved;
                                // The footer supplies the directory offset and the CRC of
                                // everything before the footer. ftrPos marks where that covered
                                // range ends.
                                ReadFtr(br, chunk.PayloadLength, out dirStart, out crc, out reserved);
                                dirPos = (long)dirStart;
                                expectedCrc = crc;
                                ftrPos = chunkStart;
                                Trace(sb, string.Format(ObfuscatedStringCache.GetString(667389144), dirStart, crc, reserved));
                                SkipPadTo16(fs, chunkStart, chunk.PayloadLength);
                                break;
                            }

                        // Unknown kinds and TILE chunks are skipped. This lets the scan pass over
                        // chunk types it does not decode.
                        default:
                            fs.Position = afterPayload;
                            SkipPadTo16(fs, chunkStart, chunk.PayloadLength);
                            break;
                    }
                }

                // Without HEAD, the sample count, trace count and axis are unknown, so tiles
                // cannot be rebuilt.
                if (!haveHead)
                    return Fail(sb, verbose, ObfuscatedStringCache.GetString(667389203), out info);

                // If the scan found no DIR chunk but the footer points to one, the directory is
                // read from that offset. The chunk there must be of kind DIR.
                if (entries == null && dirPos >= 0L)
                {
                    fs.Position = dirPos;
                    ChunkHeader dirChunk = ReadChunkHeader(br);
                    if (dirChunk.Kind != ChunkKind.DIR)
                        return Fail(sb, verbose, ObfuscatedStringCache.GetString(667389235), out info);
                    entries = ReadDirTiles(br, dirChunk.PayloadLength);
                    SkipPadTo16(fs, dirPos, dirChunk.PayloadLength);
                    dirCount = entries.Count;
                    Trace(sb, string.Format(ObfuscatedStringCache.GetString(667389283), dirCount));
                }

                if (entries == null)
                    return Fail(sb, verbose, ObfuscatedStringCache.GetString(667389333), out info);

                // The check runs only when a footer was seen and its CRC is non-zero. It hashes
                // bytes 0 up to the footer's start, which is exactly what the writer fed into the
                // running CRC.
                if (ftrPos > 0L && expectedCrc != 0u)
                {
                    fs.Position = 0L;
                    // uint.MaxValue is the finalized form of a zero register. The stream overload
                    // XORs it back, giving the standard start state 0xFFFFFFFF.
                    uint actualCrc = new Crc32().ComputeChecksum(fs, ftrPos, uint.MaxValue, 65536);
                    if (actualCrc != expectedCrc)
                        return Fail(sb, verbose, string.Format(ObfuscatedStringCache.GetString(667389364), expectedCrc, actualCrc), out info);
                    Trace(sb, ObfuscatedStringCache.GetString(667389431));
                }

                // This pass only gathers stored, raw and packed sizes for the log. It reads each
                // tile header and then restores the position it started from.
                foreach (TileEntry entry in entries)
                {
                    storedTotal += (long)entry.Length;
                    long savedPos = fs.Position;
                    fs.Position = (long)entry.Offset;
                    ChunkHeader tileChunk = ReadChunkHeader(br);
                    uint tileIndex, firstTrace, rawLength, packedLength;
                    ushort count, samples;
                    SampleFormat format;
                    DataSink sink;
                    ReadTileHeader(br, out tileIndex, out format, out firstTrace, out count, out samples, out rawLength, out packedLength, out sink);
                    if (samples != head.ChannelCount)
                        Trace(sb, string.Format(ObfuscatedStringCache.GetString(667389450), tileIndex, samples, head.ChannelCount));
                    rawTotal += rawLength;
                    packedTotal += packedLength;
                    SkipPadTo16(fs, (long)entry.Offset, tileChunk.PayloadLength);
                    fs.Position = savedPos;
                }

                // Tiles are checked strictly here. Sample count mismatches that the pass above
                // only logged make LoadTiles throw.
                LoadTiles(traces, fs, entries, head.ChannelCount, head.ChannelTileCount, head.Start, head.Step);
                Trace(sb, string.Format(ObfuscatedStringCache.GetString(667389510), head.ChannelCount, head.ChannelTileCount, entries.Count));

                if (swpx != null && swpx.Length != 0)
                {
                    ParseSwpx(swpx, traces, head.ChannelTileCount);
                    Trace(sb, ObfuscatedStringCache.GetString(667389572));
                }
                else
                {
                    Trace(sb, ObfuscatedStringCache.GetString(667389598));
                }

                // Decompresses the blocks behind the newest decompressLast traces. With last index
                // 99 and decompressLast 10, traces 90 to 99 are visited. The set makes each block
                // decompress once even when several of those traces share it, so decompressed
                // counts distinct blocks rather than traces.
                if (decompressLast > 0)
                {
                    int last = traces.GetLastIndex();
                    int first = Math.Max(0, last - (decompressLast - 1));
                    HashSet<int> seen = new HashSet<int>();
                    for (int i = first; i <= last; i++)
                    {
                        SignalProfile profile = traces.GetTrace((ushort)i);
                        if (profile != null && profile.HasPeak() && profile.GetPeakIndex() >= 0 && seen.Add(profile.GetPeakIndex()))
                        {
                            string decompressInfo;
                            traces.DecompressTrace(profile, false, out decompressInfo);
                        }
                    }
                    decompressed = seen.Count;
                    Trace(sb, string.Format(ObfuscatedStringCache.GetString(667389628), decompressLast, decompressed));
                }

                if (verbose)
                {
                    Trace(sb, ObfuscatedStringCache.GetString(667388535));
                    Trace(sb, ObfuscatedStringCache.GetString(667389741));
                    Trace(sb, string.Format(ObfuscatedStringCache.GetString(667389753), chunkCount, dirCount));
                    Trace(sb, ObfuscatedStringCache.GetString(667389805) + KB(storedTotal) + ObfuscatedStringCache.GetString(667389844));
                    Trace(sb, string.Format(ObfuscatedStringCache.GetString(667389854), KB(rawTotal), KB(packedTotal),
                        rawTotal > 0L ? (double)packedTotal / (double)rawTotal : 0d));
                    Trace(sb, string.Format(ObfuscatedStringCache.GetString(667389942), decompressLast, decompressed));
                    if (!string.IsNullOrEmpty(model)) Trace(sb, ObfuscatedStringCache.GetString(667389999));
                    if (!string.IsNullOrEmpty(serial)) Trace(sb, ObfuscatedStringCache.GetString(667390027));
                    if (!string.IsNullOrEmpty(firmware)) Trace(sb, ObfuscatedStringCache.GetString(667390067));
                    if (!string.IsNullOrEmpty(config)) Trace(sb, ObfuscatedStringCache.GetString(667390108));
                    if (!string.IsNullOrEmpty(gpsCoord)) Trace(sb, ObfuscatedStringCache.GetString(667390144));
                    if (!string.IsNullOrEmpty(gpsSat)) Trace(sb, ObfuscatedStringCache.GetString(667390185));
                }

                // The header is set only after every step has succeeded, so an earlier failure
                // never leaves a partly filled header on the trace set.
                if (traces != null) traces.SetHeader(header);

                info = verbose ? (sb != null ? sb.ToString() : string.Empty) : string.Empty;
                return true;
            }
        }
        catch (Exception ex)
        {
            if (verbose)
            {
                if (sb == null) sb = new StringBuilder();
                sb.AppendLine(ObfuscatedStringCache.GetString(667390224) + ex);
                info = sb.ToString();
            }
            else
            {
                info = ex.Message;
            }
            return false;
        }
    }

    /// <summary>
    /// Serializes directory entries as consecutive 32-byte records: index, format, start sample
    /// (u32 each), trace count and flags (u16 each), offset and length (u64 each). No entries give
    /// an empty payload.
    /// </summary>
    private static byte[] BuildDirPayload(List<TileEntry> entries)
    {
        if (entries == null || entries.Count == 0)
            return Array.Empty<byte>();

        const int EntrySize = 32;
        int count = entries.Count;
        byte[] dir = new byte[count * EntrySize];

        for (int i = 0; i < count; i++)
        {
            TileEntry e = entries[i];
            int o = i * EntrySize;
            WriteU32(dir, o, e.Index);
            WriteU32(dir, o + 4, (uint)e.Format);
            WriteU32(dir, o + 8, e.StartSample);
            WriteU16(dir, o + 12, e.TraceCount);
            WriteU16(dir, o + 14, e.Flags);
            WriteU64(dir, o + 16, e.Offset);
            WriteU64(dir, o + 24, e.Length);
        }

        return dir;
    }

    /// <summary>
    /// Parses a DIR payload into entries. It throws if the length is not a multiple of 32 or if the
    /// stream ends inside an entry.
    /// </summary>
    private static List<TileEntry> ReadDirTiles(BinaryReader br, uint length)
    {
        // Ties the in-memory size of TileEntry to the 32-byte on-disk record. It throws if a
        // change to the struct alters its size.
        int entrySize = Marshal.SizeOf<TileEntry>();
        if (entrySize != 32)
            throw new InvalidOperationException(string.Format(ObfuscatedStringCache.GetString(667390255), entrySize, 32) + ObfuscatedStringCache.GetString(667390326));
        if ((length & 31u) != 0)
            throw new FormatException(string.Format(ObfuscatedStringCache.GetString(667390481), length, 32));

        int count = (int)(length / 32);
        long available = Math.Max(0L, br.BaseStream.Length - br.BaseStream.Position);
        // The list's capacity is capped by the bytes actually left in the stream, so a huge
        // declared length does not preallocate a huge list before the reads fail.
        List<TileEntry> list = new List<TileEntry>((int)Math.Min(count, available / 32));

        ReadBuffer32 b;
        b.Data = new byte[32];

        for (int i = 0; i < count; i++)
        {
            int n = br.Read(b.Data, 0, 32);
            if (n != 32)
                throw new EndOfStreamException(string.Format(ObfuscatedStringCache.GetString(667390536), i, n, 32));

            TileEntry tile = new TileEntry {
                Index       = GetU32(0, ref b),
                Format      = (SampleFormat)GetU32(4, ref b),
                StartSample = GetU32(8, ref b),
                TraceCount  = GetU16(12, ref b),
                Flags       = GetU16(14, ref b),
                Offset      = GetU64(16, ref b),
                Length      = GetU64(24, ref b)
            };
            list.Add(tile);
        }

        return list;
    }

    /// <summary>
    /// Builds the 16-byte footer payload: directory offset (u64), file CRC (u32), and a reserved
    /// zero (u32).
    /// </summary>
    private static byte[] MakeFtr(ulong dirStart, uint payloadCrc)
    {
        byte[] b = new byte[16];
        WriteU64(b, 0, dirStart);
        WriteU32(b, 8, payloadCrc);
        WriteU32(b, 12, 0);
        return b;
    }

    /// <summary>
    /// Reads the footer payload. It throws if the declared length is under 16 or if fewer than 16
    /// bytes can be read. Bytes beyond 16 are left for SkipPadTo16 to pass.
    /// </summary>
    private static void ReadFtr(BinaryReader br, uint length, out ulong dirStart, out uint payloadCrc, out uint reserved)
    {
        if (length < 16u)
            throw new FormatException(ObfuscatedStringCache.GetString(667390622) + length.ToString() + ObfuscatedStringCache.GetString(667390652));

        ReadBuffer16 b;
        b.Data = new byte[16];
        int n = br.Read(b.Data, 0, 16);
        if (n != 16)
            throw new EndOfStreamException(ObfuscatedStringCache.GetString(667390693) + n.ToString() + ObfuscatedStringCache.GetString(667390748));

        dirStart = GetU64(0, ref b);
        payloadCrc = GetU32(8, ref b);
        reserved = GetU32(12, ref b);
    }

    /// <summary>
    /// Writes one INFO field straight to a stream, in the same layout MakeInfoEntry builds in
    /// memory: key (u16), length (u16), bytes, CRC-32 of the bytes.
    /// </summary>
    private static void WriteTextField(BinaryWriter bw, TextFieldKind key, byte[] payload)
    {
        if (payload == null) payload = Array.Empty<byte>();
        int len = payload.Length;
        if ((uint)len > 65535u)
            throw new ArgumentOutOfRangeException(ObfuscatedStringCache.GetString(667390755), ObfuscatedStringCache.GetString(667390774));

        byte[] out_ = new byte[4 + len + 4];
        WriteU16(out_, 0, (ushort)key);
        WriteU16(out_, 2, (ushort)len);
        if (len > 0) Buffer.BlockCopy(payload, 0, out_, 4, len);

        uint crc2 = new Crc32().ComputeChecksum(payload);
        WriteU32(out_, 4 + len, crc2);
        bw.Write(out_);
    }

    /// <summary>
    /// Builds the INFO payload as a u16 version 1 followed by one entry per non-empty text field
    /// and a non-zero data type. It returns null when there is nothing to store, which makes the
    /// export omit the INFO chunk.
    /// </summary>
    private static byte[] BuildInfoPayload(global::FileHeader head)
    {
        if (head == null) return null;
        if (string.IsNullOrEmpty(head.ModelText) && string.IsNullOrEmpty(head.ConfigurationText)
            && string.IsNullOrEmpty(head.GpsCoord) && string.IsNullOrEmpty(head.GpsSat)
            && string.IsNullOrEmpty(head.SerialNumber) && string.IsNullOrEmpty(head.FirmwareVersion)
            && head.FileDataType == 0)
            return null;

        List<byte[]> parts = new List<byte[]>(8);
        if (!string.IsNullOrEmpty(head.ModelText)) parts.Add(MakeInfoEntry(TextFieldKind.ModelText, head.ModelText));
        if (!string.IsNullOrEmpty(head.ConfigurationText)) parts.Add(MakeInfoEntry(TextFieldKind.ConfigurationText, head.ConfigurationText));
        if (!string.IsNullOrEmpty(head.GpsCoord)) parts.Add(MakeInfoEntry(TextFieldKind.GlobalGpsCoord, head.GpsCoord));
        if (!string.IsNullOrEmpty(head.GpsSat)) parts.Add(MakeInfoEntry(TextFieldKind.GlobalGpsSat, head.GpsSat));
        if (!string.IsNullOrEmpty(head.SerialNumber)) parts.Add(MakeInfoEntry(TextFieldKind.SerialNumber, head.SerialNumber));
        if (!string.IsNullOrEmpty(head.FirmwareVersion)) parts.Add(MakeInfoEntry(TextFieldKind.FirmwareVersion, head.FirmwareVersion));
        if (head.FileDataType != 0)
        {
            // The data type is stored as a 2-byte little-endian entry. ParseInfoPayload reads it
            // only when the length is at least 2.
            byte[] type = new byte[2];
            WriteU16(type, 0, head.FileDataType);
            parts.Add(MakeInfoEntry(TextFieldKind.FileDataType, type));
        }

        // The 2 bytes are for the version prefix.
        int len = 2;
        for (int i = 0; i < parts.Count; i++) len += parts[i].Length;

        byte[] payload = new byte[len];
        int pos = 0;
        WriteU16(payload, pos, 1); pos += 2;
        for (int i = 0; i < parts.Count; i++)
        {
            Buffer.BlockCopy(parts[i], 0, payload, pos, parts[i].Length);
            pos += parts[i].Length;
        }

        return payload;
    }

    /// <summary>
    /// Encodes text as UTF-8. An empty string becomes a zero-length entry.
    /// </summary>
    private static byte[] MakeInfoEntry(TextFieldKind key, string s)
    {
        byte[] b = string.IsNullOrEmpty(s) ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(s);
        return MakeInfoEntry(key, b);
    }

    /// <summary>
    /// Frames one INFO entry. The length limit is 65535 because the length is stored in 16 bits.
    /// </summary>
    private static byte[] MakeInfoEntry(TextFieldKind key, byte[] payload)
    {
        if (payload == null) payload = Array.Empty<byte>();
        int len = payload.Length;
        if ((uint)len > 65535u)
            throw new ArgumentOutOfRangeException(ObfuscatedStringCache.GetString(667390809), ObfuscatedStringCache.GetString(667390774));

        byte[] out_ = new byte[4 + len + 4];
        WriteU16(out_, 0, (ushort)key);
        WriteU16(out_, 2, (ushort)len);
        if (len > 0) Buffer.BlockCopy(payload, 0, out_, 4, len);

        uint crc2 = new Crc32().ComputeChecksum(payload);
        WriteU32(out_, 4 + len, crc2);
        return out_;
    }

    /// <summary>
    /// Parses INFO entries into the out values, which start as null, or 0 for the data type. An
    /// entry with a bad CRC is logged and ignored. Unknown keys are skipped. A wrong version or a
    /// payload under 2 bytes returns the empty defaults.
    /// </summary>
    private static void ParseInfoPayload(byte[] p, out string model, out string config, out string gpsCoord,
        out string gpsSat, out ushort fileDataType, StringBuilder v_info, out string serial, out string firmware)
    {
        model = null; config = null; gpsCoord = null; gpsSat = null;
        serial = null; firmware = null; fileDataType = 0;
        if (p == null || p.Length < 2) return;

        int i = 0;
        ushort version = ReadU16(p, i); i += 2;
        if (version != 1) return;

        // Each entry needs at least 8 bytes (key, length, CRC), so the loop stops when fewer
        // remain.
        while (i + 2 + 2 + 4 <= p.Length)
        {
            int entryStart = i;
            ushort key = ReadU16(p, i); i += 2;
            ushort len = ReadU16(p, i); i += 2;
            // An entry whose declared length runs past the payload ends parsing, and the fields
            // read so far are kept.
            if (i + len + 4 > p.Length) break;

            byte[] payload = new byte[len];
            Buffer.BlockCopy(p, i, payload, 0, len); i += len;
            uint gotCrc = ReadU32(p, i); i += 4;

            uint calcCrc = new Crc32().ComputeChecksum(payload);
            bool ok = gotCrc == calcCrc;
            if (!ok) Trace(v_info, string.Format(ObfuscatedStringCache.GetString(667390828), (TextFieldKind)key, gotCrc, calcCrc));

            switch ((TextFieldKind)key)
            {
                case TextFieldKind.ModelText:         if (ok) model    = Encoding.UTF8.GetString(payload); break;
                case TextFieldKind.ConfigurationText: if (ok) config   = Encoding.UTF8.GetString(payload); break;
                case TextFieldKind.GlobalGpsCoord:    if (ok) gpsCoord = Encoding.UTF8.GetString(payload); break;
                case TextFieldKind.GlobalGpsSat:      if (ok) gpsSat   = Encoding.UTF8.GetString(payload); break;
                case TextFieldKind.FileDataType:      if (ok && len >= 2) fileDataType = ReadU16(payload, 0); break;
                case TextFieldKind.SerialNumber:      if (ok) serial   = Encoding.UTF8.GetString(payload); break;
                case TextFieldKind.FirmwareVersion:   if (ok) firmware = Encoding.UTF8.GetString(payload); break;
            }

            // Guards against a loop that does not move forward. Each full entry advances at least
            // 8 bytes, so parsing always moves on.
            if (i <= entryStart) break;
        }

        Trace(v_info, string.Concat(new string[]
        {
            ObfuscatedStringCache.GetString(667390900), (model != null).ToString(),
            ObfuscatedStringCache.GetString(667390932), (config != null).ToString(),
            ObfuscatedStringCache.GetString(667390948), (gpsCoord != null).ToString(),
            ObfuscatedStringCache.GetString(667390953), (gpsSat != null).ToString(),
            ObfuscatedStringCache.GetString(667390975), fileDataType.ToString(),
            ObfuscatedStringCache.GetString(667390989), (serial != null).ToString(),
            ObfuscatedStringCache.GetString(667391005), (firmware != null).ToString(),
            ObfuscatedStringCache.GetString(667403166)
        }));
    }

    /// <summary>
    /// The ReadBuffer32 and ReadBuffer16 wrappers let GetU32 and GetU64 overload on buffer size.
    /// Each reads little-endian values from the wrapped array.
    /// </summary>
    private static ushort GetU16(int i, ref ReadBuffer32 b)
    {
        return (ushort)(b.Data[i] | (b.Data[i + 1] << 8));
    }

    private static uint GetU32(int i, ref ReadBuffer32 b)
    {
        return (uint)(b.Data[i] | (b.Data[i + 1] << 8) | (b.Data[i + 2] << 16) | (b.Data[i + 3] << 24));
    }

    private static ulong GetU64(int i, ref ReadBuffer32 b)
    {
        return GetU32(i, ref b) | ((ulong)GetU32(i + 4, ref b) << 32);
    }

    private static uint GetU32(int i, ref ReadBuffer16 b)
    {
        return (uint)(b.Data[i] | (b.Data[i + 1] << 8) | (b.Data[i + 2] << 16) | (b.Data[i + 3] << 24));
    }

    private static ulong GetU64(int i, ref ReadBuffer16 b)
    {
        return GetU32(i, ref b) | ((ulong)GetU32(i + 4, ref b) << 32);
    }

    /// <summary>
    /// Decoded form of the 16-byte chunk header. Crc is the payload checksum written by WriteChunk,
    /// and import does not compare it.
    /// </summary>
    private sealed class ChunkHeader
    {
        public ChunkKind Kind;
        public ushort Flags;
        public uint PayloadLength;
        public uint Crc;
        public ushort Reserved;
    }

    /// <summary>
    /// Table-driven CRC-32 with the reflected polynomial 0xEDB88320, the same variant used by zlib
    /// and PNG. The table is built for each instance.
    /// </summary>
    private sealed class Crc32
    {
        private readonly uint[] _table = new uint[256];

        public Crc32()
        {
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                // For each byte value, eight shift-and-XOR steps give the register change for that
                // byte, so the main loop needs one lookup per byte.
                for (int k = 0; k < 8; k++)
                    c = ((c & 1) != 0) ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                _table[i] = c;
            }
        }

        public uint ComputeChecksum(byte[] data)
        {
            return ComputeChecksum(data, 0, data != null ? data.Length : 0, 0xFFFFFFFFu);
        }

        /// <summary>
        /// crc is the raw register value, and the result is XORed with 0xFFFFFFFF. With null data
        /// or a count of 0 the result is crc ^ 0xFFFFFFFF, so chaining through an empty buffer
        /// leaves the running CRC unchanged.
        /// </summary>
        public uint ComputeChecksum(byte[] data, int offset, int count, uint crc)
        {
            if (data == null || count <= 0) return crc ^ 0xFFFFFFFFu;
            uint c = crc;
            int end = offset + count;
            for (int i = offset; i < end; i++)
                c = _table[(int)((c ^ data[i]) & 0xFF)] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }

        /// <summary>
        /// Hashes up to length bytes from the stream's current position. Unlike the array overload,
        /// crc is given in finalized form and XORed on entry. The loop stops early at end of stream
        /// and returns the CRC of the bytes it did read.
        /// </summary>
        public uint ComputeChecksum(Stream stream, long length, uint crc, int bufferSize)
        {
            if (stream == null || length <= 0) return crc ^ 0xFFFFFFFFu;
            uint c = crc ^ 0xFFFFFFFFu;
            // The buffer is never larger than the bytes requested, so short lengths do not
            // allocate the full buffer size.
            byte[] buf = new byte[Math.Min(bufferSize, (int)Math.Min(length, (long)bufferSize))];
            long left = length;
            while (left > 0)
            {
                int want = (int)Math.Min(left, buf.Length);
                int got = stream.Read(buf, 0, want);
                if (got <= 0) break;
                c = ComputeChecksum(buf, 0, got, c ^ 0xFFFFFFFFu);
                left -= got;
            }
            return c;
        }
    }

    /// <summary>
    /// Keys of INFO entries as stored on disk. Keys not listed here are skipped when parsing.
    /// </summary>
    internal enum TextFieldKind : ushort
    {
        ModelText = 1,
        ConfigurationText = 2,
        GlobalGpsCoord = 3,
        GlobalGpsSat = 4,
        FileDataType = 5,
        SerialNumber = 6,
        FirmwareVersion = 7,
    }

    /// <summary>
    /// Entry kinds in SWPX. They match the first field BuildSwpxPayload writes for each slab.
    /// </summary>
    private enum SwpxEntryKind : uint
    {
        Timestamps = 1,
        CoordX = 2,
        CoordY = 3,
        Quality = 4,
    }

    /// <summary>
    /// Decoded fixed file header. It is separate from the global FileHeader type that export and
    /// import fill for the trace set.
    /// </summary>
    private struct FileHeader
    {
        public ushort Version;
        public ushort Flags;
        public uint HeaderLength;
        public Guid RecordingId;
        public uint SeedCrc;
    }

    /// <summary>
    /// In-memory form of one 32-byte directory record. ReadDirTiles checks that the struct size
    /// stays 32.
    /// </summary>
    private struct TileEntry
    {
        public uint Index;
        public SampleFormat Format;
        public uint StartSample;
        public ushort TraceCount;
        public ushort Flags;
        public ulong Offset;
        public ulong Length;
    }

    /// <summary>
    /// Chunk kind codes, written as the first four bytes of each chunk header. Import skips kinds
    /// it does not handle.
    /// </summary>
    private enum ChunkKind : uint
    {
        HEAD = 1212498244u,
        SWPX = 1481660243u,
        TILE = 1162627412u,
        DIR = 542263620u,
        FTR = 5395526u,
        INFO = 1330007625u,
    }

    /// <summary>
    /// Decoded HEAD payload. ChannelCount carries the sample count and ChannelTileCount the trace
    /// count.
    /// </summary>
    private struct HeaderBlock
    {
        public ushort ChannelCount;
        public ushort ChannelTileCount;
        public float Start;
        public float Step;
        public TimeBase TimeBase;
        public AcquisitionMode AcquisitionMode;
        public ulong TimestampNanos;
        public uint HeaderReserved;
    }

    /// <summary>
    /// Wrapper that selects the 32-byte overloads of GetU32 and GetU64. ReadBuffer16 below does the
    /// same for the 16-byte footer.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct ReadBuffer32
    {
        public byte[] Data;
    }

    [StructLayout(LayoutKind.Auto)]
    private struct ReadBuffer16
    {
        public byte[] Data;
    }
}
