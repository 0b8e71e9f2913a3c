/*
 * Keeps a bounded, index-ordered list of spectrum traces and packs runs of equally sized traces
 * into deflate-compressed blocks, so that traces in a block can drop their sample arrays and get
 * them back on demand. CompressTraces groups contiguous uncompressed traces into blocks and tags
 * each member with its block's list position and its slot in the block. DecompressTrace,
 * DecompressAll and RemoveFirstBlock rely on those tags, so the Items array and the blocks list
 * must always change together. Most methods that change state lock the instance with Monitor,
 * which is reentrant, so locked methods can call each other on one thread. Alongside this, the
 * class keeps a running per-point maximum trace, builds average, median, minimum and maximum
 * traces over index ranges, trims traces by age, and writes or reads CSV, XML, a gzip binary
 * layout and recordings through RfesFile.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;

/// <summary>
/// Traces live in the base class's Items array up to lastIndex, the highest filled slot, which is
/// -1 when the set is empty; every loop here runs index from 0 to GetLastIndex() inclusive.
/// </summary>
internal sealed class TraceSet : BoundedRecordList
{
    /// <summary>
    /// Carries the open reader and the parsed format level through the binary loader's field
    /// helpers, which take it by ref.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct LoadState
    {
        /// <summary>
        /// Starts as the file reader and is replaced by a reader over the gzip payload once that
        /// payload begins, so the helpers must read through this field rather than through the file
        /// reader.
        /// </summary>
        public BinaryReader Reader;
        /// <summary>
        /// Number parsed from the file's version tag; it selects which fields and encodings the
        /// loader expects.
        /// </summary>
        public ushort FormatLevel;
    }

    /// <summary>
    /// Running per-point maximum built by UpdateMergedTrace; it stays null until the first trace or
    /// history arrives, and ResetStore sets it back to null.
    /// </summary>
    private SignalProfile mergedTrace;
    /// <summary>
    /// Stored and returned as is; no method in this class reads it.
    /// </summary>
    private double timeBase;
    /// <summary>
    /// File metadata that SaveToFile and LoadFile fill in, creating a new header when this is null;
    /// Reset sets it to null.
    /// </summary>
    private FileHeader header;
    /// <summary>
    /// Plain flag read and written through IsEnabled and SetEnabled; ResetStore sets it back to
    /// true.
    /// </summary>
    private bool enabled = true;

    // Compressed trace blocks.
    protected List<Block> blocks = new List<Block>();

    // Accumulated metrics, cleared by GetStatistics(true).
    private long compressMicros;
    /// <summary>
    /// Reported by GetStatistics as MergedBlockCount and grown inside CompressTraces.
    /// </summary>
    private int createdBlocks;
    /// <summary>
    /// Summed stopwatch time of successful DecompressTrace and DecompressAll calls, in
    /// microseconds.
    /// </summary>
    private long decompressMicros;
    /// <summary>
    /// DecompressTrace adds one per successful call, while DecompressAll adds the full number of
    /// blocks it restored.
    /// </summary>
    private int decompressCount;
    /// <summary>
    /// Incremented in CompressTraces for each created block after which the block list has grown.
    /// </summary>
    private int compressRuns;

    // --- CONSTRUCTORS ---

    public TraceSet()
    {
        // MaxCount is raised before Reset; Reset only clears the header, so this constructor does
        // not allocate Items itself.
        MaxCount = 50000;
        this.Reset();
    }

    public TraceSet(ushort capacity) : base(capacity)
    {
        // ResetStore allocates Items with MaxCount slots and clears the blocks, header and merged
        // trace.
        this.ResetStore();
    }

    /// <summary>
    /// The capacity passed to the base class is the array length cast to ushort.
    /// </summary>
    public TraceSet(SignalProfile[] traces) : base((ushort)traces.Length)
    {
        this.ResetStore();
        // Traces are appended in array order and each is folded into the merged trace; the result
        // and log of AddTrace are discarded.
        foreach (SignalProfile trace in traces)
        {
            this.AddTrace(trace, true, out string addLog);
        }
    }

    // --- BASIC ACCESSORS & CONVERSION ---

    public SignalProfile GetMergedTrace()
    {
        // Returns the stored object itself, so changes made by the caller alter the merged trace
        // that later updates build on.
        return this.mergedTrace;
    }

    public bool IsEnabled()
    {
        return this.enabled;
    }

    public void SetEnabled(bool value)
    {
        this.enabled = value;
    }

    public double GetTimeBase()
    {
        return this.timeBase;
    }

    public void SetTimeBase(double value)
    {
        this.timeBase = value;
    }

    public FileHeader GetHeader()
    {
        return this.header;
    }

    internal void SetHeader(FileHeader value)
    {
        this.header = value;
    }

    // --- COMPRESSION HELPERS ---

    // Convert Stopwatch.ElapsedTicks into microseconds (the stored metric unit).
    private static long TicksToMicros(long ticks)
    {
        // The product is taken in double, so large tick counts do not overflow as a long product
        // would. For example, with a Frequency of 10,000,000 ticks per second, 25,000 ticks give
        // 25,000 * 1,000,000 / 10,000,000 = 2,500 microseconds.
        return (long)((double)ticks * 1000000.0 / (double)Stopwatch.Frequency);
    }

    /// <summary>
    /// Writes the 16-byte block prefix that TryReadBlockHeader expects: a 4-byte marker, a 2-byte
    /// version of 1, 2 bytes of zero flags, then the per-trace point count and the trace count as
    /// 4-byte integers. DecompressTrace refuses block data shorter than these 16 bytes.
    /// </summary>
    private static void WriteBlockHeader(BinaryWriter writer, int points, int traceCount)
    {
        // TryReadBlockHeader compares against the same constant, so both places must change
        // together.
        writer.Write(810369619u);
        writer.Write((ushort)1);
        writer.Write((ushort)0);
        writer.Write(points);
        writer.Write(traceCount);
    }

    /// <summary>
    /// Reads and checks a block prefix; every failure, including a stream that ends early, comes
    /// back as false with a message rather than as an exception.
    /// </summary>
    private static bool TryReadBlockHeader(BinaryReader reader, out BlockHeader blockHeader, out string error)
    {
        error = string.Empty;
        blockHeader = default(BlockHeader);
        try
        {
            // A wrong marker stops before any other field is read.
            if (reader.ReadUInt32() != 810369619u)
            {
                error = ObfuscatedStringCache.GetString(667391599);
                return false;
            }
            blockHeader.FormatVersion = reader.ReadUInt16();
            blockHeader.Flags = reader.ReadUInt16();
            blockHeader.Points = reader.ReadInt32();
            blockHeader.TraceCount = reader.ReadInt32();
            // Only version 1 with positive point and trace counts is accepted; the flags field is
            // read but never checked.
            if (blockHeader.FormatVersion != 1 || blockHeader.Points <= 0 || blockHeader.TraceCount <= 0)
            {
                error = ObfuscatedStringCache.GetString(667391617);
                return false;
            }
            return true;
        }
        catch (Exception ex)
        {
            error = ObfuscatedStringCache.GetString(667391657) + ex.Message;
            return false;
        }
    }

    // --- CHUNK HELPERS ---

    // First trace with samples, else the first block, defines the per-trace point count.
    internal bool TryGetSampleCount(out ushort count)
    {
        // Live samples take precedence over block metadata, so once every trace has released its
        // samples, the count comes from the first block whose PointCount is positive. Slots that
        // are null or hold another TraceData type are skipped.
        if (Items != null)
        {
            for (int index = 0; index <= GetLastIndex(); index++)
            {
                SignalProfile trace = Items[index] as SignalProfile;
                if (trace != null)
                {
                    int samples = trace.GetSampleCount();
                    if (samples > 0)
                    {
                        count = (ushort)samples;
                        return true;
                    }
                }
            }
        }
        // Reached only when no trace in the filled range reports any samples.
        if (blocks != null && blocks.Count > 0)
        {
            for (int blockIndex = 0; blockIndex < blocks.Count; blockIndex++)
            {
                if (blocks[blockIndex] != null && blocks[blockIndex].PointCount > 0)
                {
                    count = (ushort)blocks[blockIndex].PointCount;
                    return true;
                }
            }
        }
        count = 0;
        return false;
    }

    // Point count of the last materialized payload in the tail window [last-windowSize+1..last].
    internal bool TryGetLastValidCount(out int count, int windowSize)
    {
        // Returns false with count 0 when neither the window nor the fallback scan finds a trace.
        count = 0;
        int last = this.GetLastIndex();
        if (last >= 0 && windowSize > 0)
        {
            int index;
            // The window start is clamped at 0. For example, last = 9 and windowSize = 4 scan
            // indexes 9, 8, 7 and 6, newest first, and take the first trace with samples.
            int first = Math.Max(0, last - (windowSize - 1));
            index = last;
            while (index >= first)
            {
                SignalProfile trace = this.Items[index] as SignalProfile;
                if (trace != null)
                {
                    int samples = trace.GetSampleCount();
                    if (samples > 0)
                    {
                        count = samples;
                        return true;
                    }
                }
                index--;
            }
        }
        // Used when the window has no trace with samples or windowSize is not positive; this pass
        // goes forward from index 0 and accepts the first trace whose GetLength is positive,
        // without checking that it still holds samples.
        for (int index = 0; index <= last; index++)
        {
            SignalProfile trace = this.Items[index] as SignalProfile;
            if (trace != null && trace.GetLength() > 0)
            {
                count = trace.GetLength();
                return true;
            }
        }
        return false;
    }

    // Releases the samples of compressed traces first..last; returns the number released.
    private int ReleaseSamples(int first, int last)
    {
        // An empty set releases nothing.
        if (this.Items == null || this.GetLastIndex() < 0)
        {
            return 0;
        }
        int lastIndex = this.GetLastIndex();
        // The requested range is clamped to [0, last], and a range that is empty after clamping
        // releases nothing.
        first = Math.Max(0, first);
        last = Math.Min(lastIndex, last);
        if (first > last)
        {
            return 0;
        }
        int released = 0;
        for (int index = first; index <= last; index++)
        {
            SignalProfile trace = this.Items[index] as SignalProfile;
            // Only traces for which HasPeak is true have their samples set to null; CompressTraces
            // marks block members through SetPeakIndex, so those samples can be restored from
            // their block. Traces without a peak keep their samples.
            if (trace != null && trace.HasPeak() && trace.HasSamples())
            {
                trace.SetSamples(null);
                released++;
            }
        }
        return released;
    }

    // --- CHUNK METRICS / WINDOW ---

    public StoreStats GetStatistics(bool reset)
    {
        // Byte totals are computed fresh on every call; only the accumulated counters below carry
        // over between calls.
        StoreStats stats = default(StoreStats);
        stats.BlockTotal = blocks != null ? blocks.Count : 0;

        long compressedBytes = 0L;
        long uncompressedBytes = 0L;
        if (blocks != null)
        {
            for (int blockIndex = 0; blockIndex < blocks.Count; blockIndex++)
            {
                Block block = blocks[blockIndex];
                if (block != null)
                {
                    compressedBytes += block.Data != null ? block.Data.Length : 0;
                    uncompressedBytes += block.RawLength;
                }
            }
        }
        stats.CompressedBytes = compressedBytes;
        // Block raw length excludes the 16-byte prefix while the compressed data includes it. For
        // example, 131,072 raw bytes stored in 40,000 bytes add 91,072; the total goes negative
        // when the prefix plus deflate output is larger than the raw data.
        stats.SavedBytes = uncompressedBytes - compressedBytes;

        long rawBytes = 0L;
        long compressedRawBytes = 0L;
        int uncompressedTraces = 0;
        int last = this.GetLastIndex();
        for (int index = 0; index <= last; index++)
        {
            SignalProfile trace = this.Items[index] as SignalProfile;
            if (trace != null)
            {
                // Samples are 16-bit, so each point counts as two bytes; RawBytes covers every
                // trace through GetLength, whether or not it is in a block.
                rawBytes += trace.GetLength() * 2L;
                // A trace with samples but no peak counts as uncompressed, while a trace with both
                // counts toward CompressedRawBytes, the memory that ReleaseSamples or ReleaseAll
                // could free.
                if (!trace.HasPeak() && trace.HasSamples())
                {
                    uncompressedTraces++;
                }
                if (trace.HasPeak() && trace.HasSamples())
                {
                    compressedRawBytes += trace.GetSampleCount() * 2L;
                }
            }
        }
        stats.UncompressedTraceCount = uncompressedTraces;
        stats.RawBytes = rawBytes;
        stats.CompressedRawBytes = compressedRawBytes;

        stats.CompressMicros = this.compressMicros;
        stats.BlockCount = this.blocks.Count;
        stats.MergedBlockCount = this.createdBlocks;
        stats.DecompressMicros = this.decompressMicros;
        stats.DecompressCount = this.decompressCount;
        stats.CompressedRunCount = this.compressRuns;
        // The counters are copied into the snapshot before they are zeroed, so the returned values
        // still hold the totals up to this call.
        if (reset)
        {
            this.compressMicros = 0L;
            this.createdBlocks = 0;
            this.decompressMicros = 0L;
            this.decompressCount = 0;
            this.compressRuns = 0;
        }
        return stats;
    }

    /// <summary>
    /// Rounds a byte length down to a whole number of traces, never below one trace, and returns 0
    /// when no point count is known. For example, with 1,024 points a trace takes 2,048 bytes:
    /// 5,000 becomes 4,096 and 100 becomes 2,048.
    /// </summary>
    public int GetAlignedLength(int length)
    {
        if (!this.TryGetSampleCount(out ushort points) || points <= 0)
        {
            return 0;
        }
        // Each point is a 16-bit sample, two bytes.
        int traceBytes = (int)points * 2;
        if (length < traceBytes)
        {
            length = traceBytes;
        }
        int traces = length / traceBytes;
        if (traces < 1)
        {
            traces = 1;
        }
        return traces * traceBytes;
    }

    /// <summary>
    /// Same rounding as GetAlignedLength but returns the number of traces, so 5,000 bytes with
    /// 2,048-byte traces gives 2 and anything below one trace gives 1.
    /// </summary>
    public int GetAlignedCount(int length)
    {
        if (!this.TryGetSampleCount(out ushort points) || points <= 0)
        {
            return 0;
        }
        int traceBytes = (int)points * 2;
        if (length < traceBytes)
        {
            length = traceBytes;
        }
        int traces = length / traceBytes;
        if (traces >= 1)
        {
            return traces;
        }
        return 1;
    }

    /// <summary>
    /// Counts traces with samples and no peak, which are the traces CompressTraces can still pack
    /// when given the same keepRecent; any exception yields 0.
    /// </summary>
    public int CountUncompressed(int keepRecent)
    {
        try
        {
            if (this.Items == null || this.GetLastIndex() < 0)
            {
                return 0;
            }
            int lastIndex = this.GetLastIndex();
            // For example, last = 99 and keepRecent = 10 scan indexes 0..89, while keepRecent of 0
            // or less scans all 100; a keepRecent larger than last gives 0.
            int limit = (keepRecent > 0) ? (lastIndex - keepRecent) : lastIndex;
            if (limit < 0)
            {
                return 0;
            }
            int count = 0;
            for (int index = 0; index <= limit; index++)
            {
                SignalProfile trace = this.Items[index] as SignalProfile;
                if (trace != null && !trace.HasPeak() && trace.HasSamples())
                {
                    count++;
                }
            }
            return count;
        }
        catch
        {
            return 0;
        }
    }

    // --- COMPRESS ---

    public bool CompressTraces(out string log, int keepRecent, int blockBytes, bool releaseSamples, bool verbose, bool includePartial)
    {
        // Packs runs of adjacent uncompressed traces whose sample array has exactly the common
        // point count into blocks, while holding the instance lock. Each block member gets the
        // block's list position through SetPeakIndex and its slot in the block through
        // SetMarkerIndex, which DecompressTrace uses to copy samples back. The method returns
        // false for an empty set, an unknown point count or an exception; log then holds the
        // verbose report or, when not verbose, the exception message.
        StringBuilder report = verbose ? new StringBuilder() : null;
        log = string.Empty;
        Stopwatch totalWatch = Stopwatch.StartNew();
        try
        {
            // The lock is held for the whole pass, so other locked methods wait; SaveToFile calls
            // this while it already holds the lock, which Monitor allows on the same thread.
            Monitor.Enter(this);
            if (this.Items == null || this.GetLastIndex() < 0)
            {
                if (verbose)
                {
                    report.AppendLine(ObfuscatedStringCache.GetString(667391684));
                }
                // When not verbose, the early returns set log to null rather than to an empty
                // string.
                log = (verbose ? report.ToString() : null);
                return false;
            }
            if (!this.TryGetSampleCount(out ushort points) || points == 0)
            {
                if (verbose)
                {
                    report.AppendLine(ObfuscatedStringCache.GetString(667391723));
                }
                log = (verbose ? report.ToString() : null);
                return false;
            }
            // keepRecent leaves that many newest traces out. With last = 99 and keepRecent = 10,
            // traces 0..89 are candidates; with keepRecent = 0, all 100 are.
            int lastIndex = (keepRecent <= 0) ? this.GetLastIndex() : (this.GetLastIndex() - keepRecent);
            if (releaseSamples && lastIndex >= 0)
            {
                // Releasing runs before the scan and affects only traces already in a block, so
                // older blocks drop their samples while new runs are still found among traces
                // without a peak.
                int released = this.ReleaseSamples(0, lastIndex);
                if (verbose && released > 0)
                {
                    long releasedBytes = (long)released * (long)points * 2L;
                    report.AppendLine(string.Format(ObfuscatedStringCache.GetString(667391777), released) +
                        string.Format(ObfuscatedStringCache.GetString(667391844), (double)releasedBytes / 1024.0));
                }
            }
            // When keepRecent covers every trace there is nothing to pack, and this counts as
            // success.
            if (lastIndex < 0)
            {
                if (verbose)
                {
                    report.AppendLine(ObfuscatedStringCache.GetString(667391856));
                }
                log = (verbose ? report.ToString() : null);
                return true;
            }
            int traceBytes = (int)points * 2;
            // For example, 1,024 points make 2,048-byte traces, so blockBytes of 131,072 gives 64
            // traces per block; a blockBytes smaller than one trace still gives 1.
            int tracesPerBlock = Math.Max(1, blockBytes / traceBytes);
            int blocksBefore = this.blocks.Count;
            long compressedTotal = 0L, rawTotal = 0L;
            long copyMicros = 0L;
            long deflateMicros = 0L;
            if (verbose)
            {
                report.AppendLine(string.Format(ObfuscatedStringCache.GetString(667391919), blocksBefore));
            }
            int index = 0;
            while (index <= lastIndex)
            {
                SignalProfile trace = this.Items[index] as SignalProfile;
                trace?.SetOwner(this);
                // A null trace, a trace already in a block, a trace without samples, or one whose
                // sample length differs from the common count is skipped here and also ends any
                // run; such traces are never packed.
                if (trace == null || trace.HasPeak() || trace.GetSamples() == null || trace.GetSamples().Length != (int)points)
                {
                    index++;
                    continue;
                }
                int runStart = index;
                int runLength = 0;
                // The inner loop extends the run while traces qualify and leaves index on the
                // first trace that breaks it, which the outer loop then skips.
                while (index <= lastIndex)
                {
                    SignalProfile next = this.Items[index] as SignalProfile;
                    if (next == null || next.HasPeak() || next.GetSamples() == null || next.GetSamples().Length != (int)points)
                    {
                        break;
                    }
                    runLength++;
                    index++;
                }
                int remainder = 0;
                int blockCount;
                // With includePartial, a run of 150 traces at 64 per block gives 3 blocks of 64,
                // 64 and 22 traces. Without it, only 2 full blocks are made, and the 22 leftover
                // traces stay uncompressed until a later call finds a longer run.
                if (includePartial)
                {
                    blockCount = (runLength + tracesPerBlock - 1) / tracesPerBlock;
                }
                else
                {
                    blockCount = runLength / tracesPerBlock;
                    remainder = runLength - blockCount * tracesPerBlock;
                }
                for (int blockNumber = 0; blockNumber < blockCount; blockNumber++)
                {
                    int blockStart = runStart + blockNumber * tracesPerBlock;
                    // Only the final block of a run can be short; in the example above it starts
                    // at runStart + 128 and takes (runStart + 150) - (runStart + 128) = 22 traces.
                    int blockTraces = includePartial
                        ? Math.Min(tracesPerBlock, (runStart + runLength) - blockStart)
                        : tracesPerBlock;
                    Stopwatch copyWatch = Stopwatch.StartNew();
                    int rawLength = blockTraces * traceBytes;
                    byte[] raw = new byte[rawLength];
                    int offset = 0;
                    for (int traceNumber = 0; traceNumber < blockTraces; traceNumber++)
                    {
                        SignalProfile source = (SignalProfile)this.Items[blockStart + traceNumber];
                        if (source == null)
                        {
                            // Run members were checked above and are still under the lock, so this
                            // throw is reached only if Items changed while the run was being
                            // packed.
                            throw new ApplicationException(string.Format(ObfuscatedStringCache.GetString(667391941), blockStart, traceNumber));
                        }
                        // Samples are copied as raw bytes in trace order, so byte offset k *
                        // traceBytes of the block holds the trace at FirstIndex + k.
                        Buffer.BlockCopy(source.GetSamples(), 0, raw, offset, traceBytes);
                        offset += traceBytes;
                    }
                    copyWatch.Stop();
                    copyMicros += TicksToMicros(copyWatch.ElapsedTicks);
                    Stopwatch deflateWatch = Stopwatch.StartNew();
                    byte[] compressed;
                    // The prefix is written uncompressed and the deflate stream follows it in the
                    // same buffer. Both writers leave the MemoryStream open, and the deflate
                    // stream is disposed before ToArray so its final bytes are flushed into the
                    // buffer.
                    using (MemoryStream buffer = new MemoryStream(rawLength))
                    {
                        using (BinaryWriter headerWriter = new BinaryWriter(buffer, Encoding.ASCII, true))
                        {
                            TraceSet.WriteBlockHeader(headerWriter, (int)points, blockTraces);
                        }
                        using (DeflateStream deflate = new DeflateStream(buffer, CompressionLevel.Optimal, true))
                        {
                            deflate.Write(raw, 0, rawLength);
                        }
                        compressed = buffer.ToArray();
                    }
                    deflateWatch.Stop();
                    deflateMicros += TicksToMicros(deflateWatch.ElapsedTicks);
                    if (verbose)
                    {
                        report.AppendLine(string.Format(ObfuscatedStringCache.GetString(667391999), blockNumber));
                    }
                    // FirstIndex ties the block to positions in Items, so any code that shifts
                    // traces must shift or drop blocks as well; RemoveFirstBlock and DropOldTraces
                    // both do.
                    Block block = new Block
                    {
                        FirstIndex = blockStart,
                        TraceCount = blockTraces,
                        PointCount = (int)points,
                        RawLength = rawLength,
                        Data = compressed
                    };
                    // The list position is taken before Add, and it is the value members store as
                    // their peak index; removing a block from the list therefore means renumbering
                    // the members of later blocks.
                    int blockIndex = this.blocks.Count;
                    this.blocks.Add(block);
                    for (int traceNumber = 0; traceNumber < blockTraces; traceNumber++)
                    {
                        SignalProfile member = (SignalProfile)this.Items[blockStart + traceNumber];
                        if (member == null)
                        {
                            throw new ApplicationException(string.Format(ObfuscatedStringCache.GetString(667392011), blockStart, traceNumber));
                        }
                        member.SetPeakIndex(blockIndex);
                        member.SetMarkerIndex((ushort)traceNumber);
                        // With releaseSamples, members of the new block drop their samples at
                        // once; they come back only through DecompressTrace or DecompressAll.
                        if (releaseSamples)
                        {
                            member.SetSamples(null);
                        }
                    }
                    int addedBlocks = ((this.blocks != null) ? this.blocks.Count : 0) - blocksBefore;
                    if (verbose)
                    {
                        report.AppendLine(string.Format(ObfuscatedStringCache.GetString(667392077), addedBlocks));
                    }
                    this.createdBlocks++;
                    this.compressMicros += TicksToMicros(deflateWatch.ElapsedTicks);
                    compressedTotal += (long)compressed.Length;
                    rawTotal += rawLength;
                    if (addedBlocks > 0)
                    {
                        this.compressRuns++;
                    }
                    if (verbose)
                    {
                        report.AppendLine(string.Format(ObfuscatedStringCache.GetString(667392101), blockStart, blockTraces, points) +
                            string.Format(ObfuscatedStringCache.GetString(667392174), (double)rawLength / 1024.0, (double)compressed.Length / 1024.0) +
                            string.Format(ObfuscatedStringCache.GetString(667392277), (double)compressed.Length / (double)rawLength));
                    }
                }
                // When partial blocks are excluded, the verbose report notes which run had
                // leftover traces and how many stayed unpacked.
                if (!includePartial && remainder > 0 && verbose)
                {
                    report.AppendLine(string.Format(ObfuscatedStringCache.GetString(667392291), runStart, runStart + runLength - 1) +
                        string.Format(ObfuscatedStringCache.GetString(667392338), remainder));
                }
            }
            totalWatch.Stop();
            if (verbose)
            {
                report.AppendLine(ObfuscatedStringCache.GetString(667388535));
                report.AppendLine(string.Format(ObfuscatedStringCache.GetString(667392399), this.blocks.Count - blocksBefore));
                report.AppendLine(string.Format(ObfuscatedStringCache.GetString(667392416), rawTotal / 1024.0, compressedTotal / 1024.0) +
                    string.Format(ObfuscatedStringCache.GetString(667392507), (rawTotal > 0) ? ((double)compressedTotal / (double)rawTotal) : 0.0,
                    (rawTotal - compressedTotal) / 1024.0));
                report.AppendLine(string.Format(ObfuscatedStringCache.GetString(667392547), copyMicros, deflateMicros, TicksToMicros(totalWatch.ElapsedTicks)));
            }
            // log was set empty at the start, and appending null adds nothing, so a run that is
            // not verbose returns an empty log.
            log += (verbose ? report.ToString() : null);
            return true;
        }
        catch (Exception ex)
        {
            // Blocks added before the failure stay in the list, and their members keep the peak
            // indexes already set.
            if (verbose)
            {
                report.AppendLine(ObfuscatedStringCache.GetString(667392620) + ((ex != null) ? ex.ToString() : null));
                log += report.ToString();
            }
            else
            {
                log = ex.Message;
            }
        }
        finally
        {
            Monitor.Exit(this);
        }
        return false;
    }

    // --- DECOMPRESS ---

    public bool DecompressTrace(SignalProfile trace, bool verbose, out string log)
    {
        // Restores samples for every trace in the block that holds the given trace, not just that
        // trace. It checks the block prefix against the block's stored counts, inflates exactly
        // TraceCount * PointCount * 2 bytes, and fails if the data ends short. Each member must
        // still point at this block; otherwise an exception is logged and false returned, and
        // members earlier in the block may already hold their restored samples.
        Stopwatch watch = Stopwatch.StartNew();
        StringBuilder report = verbose ? new StringBuilder() : null;
        log = string.Empty;
        try
        {
            Monitor.Enter(this);
            if (trace == null)
            {
                if (verbose) report.AppendLine(ObfuscatedStringCache.GetString(667392642));
                log = verbose ? report.ToString() : null;
                return false;
            }
            int blockIndex = trace.GetPeakIndex();
            // A trace that is not in a block has no valid peak index and is refused here.
            if (blockIndex < 0 || blockIndex >= this.blocks.Count)
            {
                if (verbose) report.AppendLine(ObfuscatedStringCache.GetString(667392682));
                log = verbose ? report.ToString() : null;
                return false;
            }
            Block block = this.blocks[blockIndex];
            // 16 bytes is the size of the block prefix, so shorter data cannot even hold the
            // header.
            if (block == null || block.Data == null || block.Data.Length < 16)
            {
                if (verbose) report.AppendLine(ObfuscatedStringCache.GetString(667392752));
                log = verbose ? report.ToString() : null;
                return false;
            }
            int points = block.PointCount;
            int traceBytes = points * 2;
            int rawLength = block.TraceCount * traceBytes;
            byte[] raw = new byte[rawLength];
            using (MemoryStream buffer = new MemoryStream(block.Data))
            {
                using (BinaryReader headerReader = new BinaryReader(buffer, Encoding.ASCII, true))
                {
                    if (!TryReadBlockHeader(headerReader, out BlockHeader blockHeader, out string headerError))
                    {
                        throw new InvalidDataException(ObfuscatedStringCache.GetString(667392807) + headerError);
                    }
                    // The prefix must agree with the block's own PointCount and TraceCount,
                    // because those sizes decide how many bytes are inflated and copied.
                    if (blockHeader.Points != points || blockHeader.TraceCount != block.TraceCount)
                    {
                        throw new InvalidDataException(ObfuscatedStringCache.GetString(667392826));
                    }
                }
                // Deflate may return fewer bytes than asked for, so reads repeat until the buffer
                // is full or the stream reports its end.
                using (DeflateStream inflate = new DeflateStream(buffer, CompressionMode.Decompress, true))
                {
                    int total = 0;
                    while (total < rawLength)
                    {
                        int read = inflate.Read(raw, total, rawLength - total);
                        if (read == 0)
                        {
                            break;
                        }
                        total += read;
                    }
                    if (total != rawLength)
                    {
                        throw new InvalidDataException(ObfuscatedStringCache.GetString(667392878));
                    }
                }
            }
            int offset = 0;
            for (int traceNumber = 0; traceNumber < block.TraceCount; traceNumber++)
            {
                // Block slot k maps to Items[FirstIndex + k]. For a block at FirstIndex 128 with
                // 22 traces, items 128..149 receive byte offsets 0, traceBytes, 2 * traceBytes and
                // so on.
                int itemIndex = block.FirstIndex + traceNumber;
                SignalProfile member = this.Items[itemIndex] as SignalProfile;
                if (member == null || member.GetPeakIndex() != blockIndex)
                {
                    throw new ApplicationException(string.Format(ObfuscatedStringCache.GetString(667392919), itemIndex));
                }
                // Each member gets a new array of its own, so the restored samples share nothing
                // with the inflate buffer.
                short[] samples = new short[points];
                Buffer.BlockCopy(raw, offset, samples, 0, traceBytes);
                member.SetSamples(samples);
                offset += traceBytes;
            }
            watch.Stop();
            this.decompressMicros += TicksToMicros(watch.ElapsedTicks);
            // Counted once per call, however many traces the block held.
            this.decompressCount++;
            if (verbose)
            {
                report.AppendLine(string.Format(ObfuscatedStringCache.GetString(667392973), new object[] { trace.GetPeakIndex(), block.FirstIndex, block.TraceCount, points }));
                report.AppendLine(string.Format(ObfuscatedStringCache.GetString(667393025), TicksToMicros(watch.ElapsedTicks)));
            }
            log = (verbose ? report.ToString() : null);
            return true;
        }
        catch (Exception ex)
        {
            if (verbose)
            {
                report.AppendLine(ObfuscatedStringCache.GetString(667393055) + ((ex != null) ? ex.ToString() : null));
                log = report.ToString();
            }
            else
            {
                log = ex.Message;
            }
        }
        finally
        {
            Monitor.Exit(this);
        }
        return false;
    }

    /// <summary>
    /// Runs the same inflate-and-distribute steps as DecompressTrace for every non-null block in
    /// list order, under one lock. An empty block list counts as success. A failing block stops the
    /// loop, leaving earlier blocks restored and no time recorded.
    /// </summary>
    public bool DecompressAll(bool verbose, out string log)
    {
        Stopwatch watch = Stopwatch.StartNew();
        StringBuilder report = verbose ? new StringBuilder() : null;
        log = string.Empty;
        try
        {
            Monitor.Enter(this);
            if (this.blocks == null || this.blocks.Count == 0)
            {
                if (verbose) report.AppendLine(ObfuscatedStringCache.GetString(667393080));
                log = verbose ? report.ToString() : null;
                return true;
            }
            // Each block is checked and inflated independently, and blocks stay in the list
            // afterwards, so traces can release their samples again later.
            for (int blockIndex = 0; blockIndex < this.blocks.Count; blockIndex++)
            {
                Block block = this.blocks[blockIndex];
                if (block != null)
                {
                    int points = block.PointCount;
                    int traceBytes = points * 2;
                    int rawLength = block.TraceCount * traceBytes;
                    byte[] raw = new byte[rawLength];
                    using (MemoryStream buffer = new MemoryStream(block.Data))
                    {
                        using (BinaryReader headerReader = new BinaryReader(buffer, Encoding.ASCII, true))
                        {
                            if (!TryReadBlockHeader(headerReader, out BlockHeader blockHeader, out string headerError))
                            {
                                throw new InvalidDataException(ObfuscatedStringCache.GetString(667392807) + headerError);
                            }
                            if (blockHeader.Points != points || blockHeader.TraceCount != block.TraceCount)
                            {
                                throw new InvalidDataException(ObfuscatedStringCache.GetString(667392826));
                            }
                        }
                        using (DeflateStream inflate = new DeflateStream(buffer, CompressionMode.Decompress, true))
                        {
                            int total = 0;
                            while (total < rawLength)
                            {
                                int read = inflate.Read(raw, total, rawLength - total);
                                if (read == 0)
                                {
                                    break;
                                }
                                total += read;
                            }
                            if (total != rawLength)
                            {
                                throw new InvalidDataException(ObfuscatedStringCache.GetString(667392878));
                            }
                        }
                    }
                    int offset = 0;
                    for (int traceNumber = 0; traceNumber < block.TraceCount; traceNumber++)
                    {
                        int itemIndex = block.FirstIndex + traceNumber;
                        SignalProfile member = this.Items[itemIndex] as SignalProfile;
                        // The member must still carry this block's list position; a mismatch means
                        // Items and blocks are out of step, and the whole call fails.
                        if (member == null || member.GetPeakIndex() != blockIndex)
                        {
                            throw new ApplicationException(string.Format(ObfuscatedStringCache.GetString(667393126), itemIndex));
                        }
                        short[] samples = new short[points];
                        Buffer.BlockCopy(raw, offset, samples, 0, traceBytes);
                        member.SetSamples(samples);
                        offset += traceBytes;
                    }
                }
            }
            watch.Stop();
            this.decompressMicros += TicksToMicros(watch.ElapsedTicks);
            // Adds the full block count, including null entries that were skipped.
            this.decompressCount += ((this.blocks != null) ? this.blocks.Count : 0);
            if (verbose)
            {
                report.AppendLine(string.Format(ObfuscatedStringCache.GetString(667393182), this.blocks.Count, TicksToMicros(watch.ElapsedTicks)));
            }
            log = (verbose ? report.ToString() : null);
            return true;
        }
        catch (Exception ex)
        {
            if (verbose)
            {
                report.AppendLine(ObfuscatedStringCache.GetString(667393227) + ((ex != null) ? ex.ToString() : null));
                log = report.ToString();
            }
            else
            {
                log = ex.Message;
            }
        }
        finally
        {
            Monitor.Exit(this);
        }
        return false;
    }

    // --- FREE / REMOVE ---

    public void ClearTraces()
    {
        // Calls ClearPeak on every filled slot and then empties the block list under the lock.
        // Samples are not restored first, so a trace whose samples were released has none once its
        // block is gone.
        try
        {
            Monitor.Enter(this);
            if (this.Items != null)
            {
                int last = this.GetLastIndex();
                for (int index = 0; index <= last; index++)
                {
                    SignalProfile trace = this.Items[index] as SignalProfile;
                    if (trace != null)
                    {
                        trace.ClearPeak();
                    }
                }
            }
            if (this.blocks != null)
            {
                this.blocks.Clear();
            }
        }
        finally
        {
            Monitor.Exit(this);
        }
    }

    /// <summary>
    /// Removes the block with the lowest FirstIndex together with its traces, moving later traces
    /// down and renumbering the remaining blocks; AddTrace uses it to make room in a full set. A
    /// series of consistency checks returns false with a message before anything is changed.
    /// </summary>
    public bool RemoveFirstBlock(bool verbose, out string log)
    {
        StringBuilder report = (verbose ? new StringBuilder() : null);
        log = string.Empty;
        try
        {
            Monitor.Enter(this);
            if (this.blocks == null || this.blocks.Count == 0)
            {
                if (verbose)
                {
                    report.AppendLine(ObfuscatedStringCache.GetString(667393270));
                    log = report.ToString();
                }
                else
                {
                    log = ObfuscatedStringCache.GetString(667393270);
                }
                return false;
            }
            int blockIndex = -1;
            int minStart = int.MaxValue;
            // The oldest traces are found by the smallest FirstIndex rather than by position in
            // the block list.
            for (int candidate = 0; candidate < this.blocks.Count; candidate++)
            {
                Block candidateBlock = this.blocks[candidate];
                if (candidateBlock != null && candidateBlock.FirstIndex < minStart)
                {
                    minStart = candidateBlock.FirstIndex;
                    blockIndex = candidate;
                }
            }
            if (blockIndex < 0)
            {
                if (verbose)
                {
                    report.AppendLine(ObfuscatedStringCache.GetString(667393317));
                    log = report.ToString();
                }
                else
                {
                    log = ObfuscatedStringCache.GetString(667393317);
                }
                return false;
            }
            Block block = this.blocks[blockIndex];
            if (block == null)
            {
                if (verbose)
                {
                    report.AppendLine(ObfuscatedStringCache.GetString(667393373) + blockIndex.ToString() + ObfuscatedStringCache.GetString(667393427));
                    log = report.ToString();
                }
                else
                {
                    log = ObfuscatedStringCache.GetString(667393444);
                }
                return false;
            }
            int firstIndex = block.FirstIndex;
            int traceCount = block.TraceCount;
            int lastIndex = this.GetLastIndex();
            int capacity = (this.Items != null) ? this.Items.Length : 0;
            // The checks from here on compare the block's range against Items, so a block whose
            // range no longer fits the filled slots is refused.
            if (this.Items == null || capacity == 0)
            {
                if (verbose)
                {
                    report.AppendLine(ObfuscatedStringCache.GetString(667393490));
                    log = report.ToString();
                }
                else
                {
                    log = ObfuscatedStringCache.GetString(667393490);
                }
                return false;
            }
            if (lastIndex < 0 || lastIndex >= capacity)
            {
                if (verbose)
                {
                    report.AppendLine(ObfuscatedStringCache.GetString(667393559) + lastIndex.ToString() + ObfuscatedStringCache.GetString(667393629) + capacity.ToString());
                    log = report.ToString();
                }
                else
                {
                    log = ObfuscatedStringCache.GetString(667393644);
                }
                return false;
            }
            if (firstIndex < 0 || firstIndex > lastIndex)
            {
                if (verbose)
                {
                    report.AppendLine(ObfuscatedStringCache.GetString(667393702) + firstIndex.ToString() + ObfuscatedStringCache.GetString(667393752) +
                        lastIndex.ToString() + ObfuscatedStringCache.GetString(667393427));
                    log = report.ToString();
                }
                else
                {
                    log = ObfuscatedStringCache.GetString(667393780);
                }
                return false;
            }
            // The block's traces must lie wholly inside the filled part of Items; for example, a
            // block at 190 with 20 traces is refused when last is 199.
            if (traceCount <= 0 || firstIndex + traceCount > lastIndex + 1)
            {
                if (verbose)
                {
                    report.AppendLine(ObfuscatedStringCache.GetString(667393838) + traceCount.ToString() + ObfuscatedStringCache.GetString(667393892) +
                        firstIndex.ToString() + ObfuscatedStringCache.GetString(667393910) + lastIndex.ToString() + ObfuscatedStringCache.GetString(667402939));
                    log = report.ToString();
                }
                else
                {
                    log = ObfuscatedStringCache.GetString(667393922);
                }
                return false;
            }
            if (verbose)
            {
                report.AppendLine(ObfuscatedStringCache.GetString(667393976) + blockIndex.ToString() + ObfuscatedStringCache.GetString(667394013) +
                    firstIndex.ToString() + ObfuscatedStringCache.GetString(667394019) + traceCount.ToString() + ObfuscatedStringCache.GetString(667394033) +
                    lastIndex.ToString() + ObfuscatedStringCache.GetString(667394060) + capacity.ToString());
            }
            // Members are detached with ClearPeak before being overwritten, so nothing still
            // refers to the removed block.
            for (int offset = 0; offset < traceCount; offset++)
            {
                SignalProfile trace = this.Items[firstIndex + offset] as SignalProfile;
                if (trace != null)
                {
                    trace.ClearPeak();
                }
            }
            // Example: with last = 199 and a block at 0 holding 64 traces, items 64..199 (136 of
            // them) move to 0..135, slots 136..199 become null, and lastIndex becomes 135.
            int moveFrom = firstIndex + traceCount;
            int moveCount = lastIndex + 1 - moveFrom;
            if (moveCount > 0)
            {
                Array.Copy(this.Items, moveFrom, this.Items, firstIndex, moveCount);
            }
            int newLast = lastIndex - traceCount;
            if (newLast < -1)
            {
                newLast = -1;
            }
            // Clearing the vacated tail keeps every slot past lastIndex null.
            for (int index = newLast + 1; index <= lastIndex; index++)
            {
                if (index >= 0 && index < capacity)
                {
                    this.Items[index] = null;
                }
            }
            this.lastIndex = newLast;
            this.blocks.RemoveAt(blockIndex);
            // Blocks that started after the removed range move down by traceCount, so their
            // FirstIndex matches the shifted Items.
            for (int other = 0; other < this.blocks.Count; other++)
            {
                Block otherBlock = this.blocks[other];
                if (otherBlock != null && otherBlock.FirstIndex > firstIndex)
                {
                    otherBlock.FirstIndex -= traceCount;
                }
            }
            // Removing list entry blockIndex shifts later entries down by one, so traces pointing
            // at a higher position are decremented; members of block 3 become members of block 2
            // when block 1 is removed.
            if (this.Items != null && this.lastIndex >= 0)
            {
                int last = this.GetLastIndex();
                for (int index = 0; index <= last; index++)
                {
                    SignalProfile trace = this.Items[index] as SignalProfile;
                    if (trace != null && trace.HasPeak() && trace.GetPeakIndex() > blockIndex)
                    {
                        trace.SetPeakIndex(trace.GetPeakIndex() - 1);
                    }
                }
            }
            if (verbose)
            {
                report.AppendLine(ObfuscatedStringCache.GetString(667394064) + this.lastIndex.ToString());
                log = report.ToString();
            }
            else
            {
                log = null;
            }
            return true;
        }
        catch (Exception ex)
        {
            string message;
            if (!verbose)
            {
                message = ex.Message;
            }
            else
            {
                message = ObfuscatedStringCache.GetString(667394119) + ((ex != null) ? ex.ToString() : null);
            }
            log = message;
        }
        finally
        {
            Monitor.Exit(this);
        }
        return false;
    }

    /// <summary>
    /// Builds a new list under the lock, so later changes to the block list do not affect it; the
    /// Block objects in it are the same instances the set holds.
    /// </summary>
    public List<Block> GetBlocksCopy()
    {
        Monitor.Enter(this);
        List<Block> result;
        try
        {
            result = new List<Block>(this.blocks);
        }
        finally
        {
            Monitor.Exit(this);
        }
        return result;
    }

    // --- BASE OVERRIDES ---

    internal void Allocate(ushort count)
    {
        // Resets the store, then replaces Items with exactly count slots under the lock.
        Monitor.Enter(this);
        try
        {
            this.ResetStore();
            this.Items = new TraceData[(int)count];
            // Every slot is marked filled at once, so loops up to lastIndex visit slots that
            // SetTrace has not filled yet; a count of 0 leaves lastIndex at 0 over an empty array.
            lastIndex = (count > 0) ? (count - 1) : (0);
        }
        finally
        {
            Monitor.Exit(this);
        }
    }

    /// <summary>
    /// Stores a trace at the given slot and makes this set its owner. The index is not
    /// range-checked, so it must be below Items.Length.
    /// </summary>
    internal void SetTrace(uint index, SignalProfile trace)
    {
        Monitor.Enter(this);
        try
        {
            this.Items[(int)index] = trace;
            // lastIndex only grows here; storing null, or storing below the current last slot,
            // leaves it unchanged.
            if ((long)index > this.lastIndex)
            {
                this.lastIndex = (ushort)index;
            }
            if (trace == null)
            {
                return;
            }
            trace.SetOwner(this);
        }
        finally
        {
            Monitor.Exit(this);
        }
    }

    /// <summary>
    /// Appends a block without taking the lock and returns its list position, the same value
    /// CompressTraces stores in members through SetPeakIndex.
    /// </summary>
    internal int AddBlock(Block block)
    {
        int count = this.blocks.Count;
        this.blocks.Add(block);
        return count;
    }

    internal void OnLoadComplete()
    {
    }

    // --- XML EXPORT ---

    public void ExportXml(out string xml)
    {
        // Builds the whole document in memory, starting from a 1 MB builder that grows as needed,
        // with no indentation and no newline handling.
        CultureInfo culture = CultureInfo.InvariantCulture;
        StringBuilder builder = new StringBuilder(1048576);
        XmlWriterSettings settings = new XmlWriterSettings
        {
            Indent = false,
            NewLineChars = ObfuscatedStringCache.GetString(667412119),
            NewLineHandling = NewLineHandling.None,
            OmitXmlDeclaration = false,
            Encoding = new UTF8Encoding(false)
        };
        using (XmlWriter writer = XmlWriter.Create(builder, settings))
        {
            writer.WriteStartDocument();
            this.WriteXmlBody(writer, culture);
            writer.WriteEndDocument();
        }
        xml = builder.ToString();
    }

    /// <summary>
    /// Creates the target folder when it is missing and overwrites any existing file. Every
    /// exception is caught inside and turned into a false result.
    /// </summary>
    public bool SaveXml(string path)
    {
        bool saved = true;
        try
        {
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = false,
                NewLineChars = ObfuscatedStringCache.GetString(667412119),
                NewLineHandling = NewLineHandling.None,
                OmitXmlDeclaration = false,
                Encoding = new UTF8Encoding(false)
            };
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            using (FileStream file = File.Create(path))
            {
                using (XmlWriter writer = XmlWriter.Create(file, settings))
                {
                    writer.WriteStartDocument();
                    this.WriteXmlBody(writer, CultureInfo.InvariantCulture);
                    writer.WriteEndDocument();
                }
            }
        }
        catch
        {
            saved = false;
        }
        return saved;
    }

    /// <summary>
    /// Returns the result of SaveXml and sets error to an exception message only if one escapes
    /// that call.
    /// </summary>
    public bool SaveXml(string path, out string error)
    {
        try
        {
            bool saved = this.SaveXml(path);
            error = null;
            return saved;
        }
        catch (Exception ex)
        {
            error = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Writes one root element with a creation time in UTC, the trace count and, taken from the
    /// first non-null trace, its point count, start, end and step, then one child element per trace
    /// in index order.
    /// </summary>
    private void WriteXmlBody(XmlWriter writer, CultureInfo culture)
    {
        writer.WriteStartElement(ObfuscatedStringCache.GetString(667394144));
        writer.WriteAttributeString(ObfuscatedStringCache.GetString(667394172), ObfuscatedStringCache.GetString(667394178));
        writer.WriteAttributeString(ObfuscatedStringCache.GetString(667394186), DateTime.UtcNow.ToString(ObfuscatedStringCache.GetString(667394214), culture));
        int count = this.GetLastIndex() >= 0 ? this.GetLastIndex() + 1 : 0;
        writer.WriteAttributeString(ObfuscatedStringCache.GetString(667394244), count.ToString(culture));
        double start = 0.0;
        double end = 0.0;
        double step = 0.0;
        int points = 0;
        for (int index = 0; index <= this.GetLastIndex(); index++)
        {
            SignalProfile trace = this.Items[index] as SignalProfile;
            if (trace != null)
            {
                start = trace.GetStart();
                end = trace.GetEnd();
                step = trace.GetStep();
                points = trace.GetLength();
                break;
            }
        }
        // When no filled slot holds a trace, the layout attributes are left out and only the count
        // is written.
        if (points > 0)
        {
            writer.WriteAttributeString(ObfuscatedStringCache.GetString(667394248), points.ToString(culture));
            writer.WriteAttributeString(ObfuscatedStringCache.GetString(667394269), start.ToString(ObfuscatedStringCache.GetString(667394285), culture));
            writer.WriteAttributeString(ObfuscatedStringCache.GetString(667394289), end.ToString(ObfuscatedStringCache.GetString(667394285), culture));
            writer.WriteAttributeString(ObfuscatedStringCache.GetString(667394311), step.ToString(ObfuscatedStringCache.GetString(667391033), culture));
        }
        for (int index = 0; index <= this.GetLastIndex(); index++)
        {
            SignalProfile trace = this.Items[index] as SignalProfile;
            if (trace != null)
            {
                // When TryInitialize reports false, the trace is still written, with null in place
                // of its samples.
                if (!trace.TryInitialize(this, out string error))
                {
                    trace.WriteXml(writer, index, null);
                }
                else
                {
                    trace.WriteXml(writer, index, trace.GetSamples());
                }
            }
        }
        writer.WriteEndElement();
    }

    // --- TRACE LIST ---

    public void Reset()
    {
        // Clears only the header; ResetStore calls this and also clears the trace storage.
        this.SetHeader(null);
    }

    public bool HasTraceWithSameTime(SignalProfile trace)
    {
        // Scans every slot of Items, including slots past lastIndex, and compares timestamps for
        // exact equality.
        return Enumerable.Any(Items, (TraceData item) => item != null && item.GetTimestamp() == trace.GetTimestamp());
    }

    public bool ContainsTrace(SignalProfile trace)
    {
        bool result = false;
        if (trace != null && Items != null && Items.Length != 0)
        {
            // Searches the whole Items array rather than only the filled slots, using the default
            // equality of TraceData.
            result = Enumerable.Contains<TraceData>(Items, trace);
        }
        return result;
    }

    public SignalProfile GetTrace(ushort index)
    {
        return (SignalProfile)this.GetAt(index);
    }

    public SignalProfile GetFreeTrace()
    {
        return (SignalProfile)this.GetLast();
    }

    public bool AddTrace(SignalProfile trace, bool updateMerged, out string log)
    {
        bool added = true;
        string removeLog = null;
        // Appends a trace under the lock, first evicting the oldest block through RemoveFirstBlock
        // when the set is full and has blocks. A full set without blocks goes straight to Add,
        // whose result decides the outcome. On success the trace is owned by this set and, with
        // updateMerged, folded into the merged trace; log is null unless something was reported.
        StringBuilder report = new StringBuilder();
        log = null;
        try
        {
            Monitor.Enter(this);
            if (trace == null || Items == null || Items.Length == 0)
            {
                report.AppendLine(ObfuscatedStringCache.GetString(667394326));
                log = report.ToString();
                return false;
            }
            if (this.IsFull() && this.blocks != null && this.blocks.Count > 0)
            {
                // RemoveFirstBlock takes the same lock again, which Monitor allows on the same
                // thread; its verbose log is kept in this report.
                added = this.RemoveFirstBlock(true, out removeLog);
                if (!string.IsNullOrEmpty(removeLog))
                {
                    report.AppendLine(removeLog);
                }
                if (!added)
                {
                    report.AppendLine(ObfuscatedStringCache.GetString(667394402));
                    log = report.ToString();
                    return false;
                }
                // If removing a block still leaves no room, the trace is refused rather than
                // overwriting an existing one.
                if (this.IsFull())
                {
                    report.AppendLine(ObfuscatedStringCache.GetString(667394477) + this.GetLastIndex().ToString() + ObfuscatedStringCache.GetString(667394060) + ((this.Items != null) ? this.Items.Length : 0).ToString());
                    log = report.ToString();
                    return false;
                }
            }
            if (added)
            {
                added = this.Add(trace);
                if (!added)
                {
                    report.AppendLine(ObfuscatedStringCache.GetString(667394561));
                    log = report.ToString();
                    return false;
                }
                trace.SetOwner(this);
            }
            // Folding happens only after Add succeeded, so a refused trace never affects the
            // merged trace.
            if (added & updateMerged)
            {
                this.UpdateMergedTrace(trace, null, true);
            }
            if (report.Length > 0)
            {
                log = report.ToString();
            }
            else
            {
                log = null;
            }
            return added;
        }
        catch (Exception ex)
        {
            report.AppendLine(ObfuscatedStringCache.GetString(667394627) + ((ex != null) ? ex.ToString() : null));
            log = report.ToString();
            return false;
        }
        finally
        {
            Monitor.Exit(this);
        }
    }

    public void UpdateMergedTrace(SignalProfile trace, EventLog history, bool useTrace)
    {
        // Raises each point of the merged trace to the larger of its current level and the
        // incoming level, making it a running per-point maximum. On the first call the merged
        // trace takes its layout from the trace when useTrace is set, otherwise from history, and
        // nothing happens when neither is available.
        if (this.mergedTrace == null)
        {
            if (useTrace)
            {
                this.mergedTrace = new SignalProfile(trace.GetStart(), trace.GetStep(), trace.GetLength());
            }
            else if (history != null)
            {
                this.mergedTrace = new SignalProfile(history.GetStart(), history.GetStep(), history.GetLength());
            }
            else
            {
                return;
            }
        }
        // merged and mergedTrace are the same object, so the writes below update the stored
        // maximum directly.
        SignalProfile merged = this.mergedTrace;
        if (history != null && history.GetValidPointCount() > 0)
        {
            for (ushort point = 0; point < history.GetValidPointCount(); point += 1)
            {
                float level = history.GetLevelCorrected(point, null, false);
                // Example: a current level of 20 and an incoming level of 35 make the point 35,
                // while an incoming 10 leaves it at 20.
                if (level > merged.GetLevelCorrected(point, null, false))
                {
                    merged.SetSample(point, level);
                }
            }
            this.mergedTrace.SetTimestamp(history.GetTimestamp());
        }
        if (useTrace)
        {
            // History covers its valid points first and the trace covers only the rest. With 300
            // valid history points and a trace of 1,024, the trace contributes points 300..1023,
            // and the timestamp ends as the trace's.
            ushort firstPoint = 0;
            if (history != null && history.GetValidPointCount() > 0)
            {
                firstPoint = history.GetValidPointCount();
            }
            for (ushort point = firstPoint; point < trace.GetLength(); point += 1)
            {
                float level = trace.GetLevelCorrected(point, null, false);
                if (level > merged.GetLevelCorrected(point, null, false))
                {
                    merged.SetSample(point, level);
                }
            }
            this.mergedTrace.SetTimestamp(trace.GetTimestamp());
        }
    }

    public void DropOldTraces(int hours)
    {
        try
        {
            // Removes traces older than the given hours plus one minute from the front of the list
            // and moves the rest down, under the lock; hours of zero or less does nothing.
            Monitor.Enter(this);
            if (Items != null && hours > 0)
            {
                int last = this.GetLastIndex();
                if (last >= 0)
                {
                    // FindIndexOlderThan returns the index of the first trace newer than the
                    // cutoff, which is also the number of older traces before it. new
                    // TimeSpan(hours, 1, 0) is hours and one minute, so hours = 2 at 14:00 drops
                    // traces stamped at or before 11:59.
                    int dropCount = (int)this.FindIndexOlderThan(new TimeSpan(hours, 1, 0));
                    if (dropCount > 0)
                    {
                        if (dropCount > last)
                        {
                            for (int index = 0; index <= last; index++)
                            {
                                SignalProfile trace = (Items[index] as SignalProfile);
                                if (trace != null)
                                {
                                    trace.ClearPeak();
                                }
                                Items[index] = null;
                            }
                            if (blocks != null)
                            {
                                blocks.Clear();
                            }
                            lastIndex = -1;
                            return;
                        }
                        // Samples are restored from the blocks, every trace is detached from its
                        // block, and the block list is cleared before the shift.
                        this.DecompressAll(false, out string decompressLog);
                        for (int index = 0; index <= last; index++)
                        {
                            SignalProfile trace = (Items[index] as SignalProfile);
                            if (trace != null)
                            {
                                trace.ClearPeak();
                            }
                        }
                        if (blocks != null)
                        {
                            blocks.Clear();
                        }
                        // Example: last = 9 and dropCount = 3 move items 3..9 to 0..6, set slots
                        // 7..9 to null and make lastIndex 6.
                        int target = 0;
                        int source = dropCount;
                        while (source <= last)
                        {
                            Items[target] = Items[source];
                            source++;
                            target++;
                        }
                        int newLast = last - dropCount;
                        for (int index = newLast + 1; index <= last; index++)
                        {
                            Items[index] = null;
                        }
                        lastIndex = newLast;
                    }
                }
            }
        }
        finally
        {
            Monitor.Exit(this);
        }
    }

    public void ReleaseAll()
    {
        // Frees the samples of every trace that is in a block, under the lock; DecompressTrace or
        // DecompressAll bring them back.
        Monitor.Enter(this);
        try
        {
            this.ReleaseSamples(0, this.GetLastIndex());
        }
        finally
        {
            Monitor.Exit(this);
        }
    }

    public void ResetStore()
    {
        try
        {
            // Clear is the base class's own reset; after it the header, blocks and merged trace
            // are cleared and Items becomes a fresh array of MaxCount slots.
            Monitor.Enter(this);
            this.Clear();
            this.Reset();
            this.blocks.Clear();
            this.Items = new SignalProfile[(int)this.MaxCount];
            this.mergedTrace = null;
            this.enabled = true;
        }
        finally
        {
            Monitor.Exit(this);
        }
    }

    public string ToText()
    {
        // Walks the whole Items array, including empty slots past lastIndex, writing one line per
        // slot with fixed placeholder text for nulls.
        string text = string.Empty;
        foreach (SignalProfile trace in this.Items)
        {
            if (!string.IsNullOrEmpty(text))
            {
                text += Environment.NewLine;
            }
            if (trace != null)
            {
                text += trace.ToText();
            }
            else
            {
                text += ObfuscatedStringCache.GetString(667394674);
            }
        }
        return text;
    }

    public SignalProfile MedianTrace(ushort first, ushort last)
    {
        // Builds a trace whose every point is the median level across traces first..last, using
        // the last trace's layout as the template. Unlike the average and extreme methods, a last
        // beyond lastIndex is refused rather than clamped. A trace with a different layout,
        // checked at point 0, or any exception gives null.
        SignalProfile result = null;
        if (first > this.GetLastIndex() || last > this.GetLastIndex() || first > last)
        {
            return null;
        }
        ushort windowSize = (ushort)(last - first + 1);
        try
        {
            SignalProfile reference = this.Items[(int)last] as SignalProfile;
            result = new SignalProfile(reference.GetStart(), reference.GetStep(), reference.GetLength());
            for (ushort point = 0; point < result.GetLength(); point += 1)
            {
                float median = 0f;
                // A new array is filled for every point, sized to the window.
                float[] values = new float[(int)windowSize];
                for (uint index = (uint)first; index <= (uint)last; index += 1U)
                {
                    SignalProfile trace = this.Items[(int)index] as SignalProfile;
                    if (point == 0 && !trace.IsSameLayout(result))
                    {
                        return null;
                    }
                    values[(int)index - first] = trace.GetLevelCorrected(point, null, false);
                }
                Array.Sort<float>(values);
                // The middle element after sorting; with an even count it takes the upper of the
                // two middle values, so levels 1, 2, 3, 4 give 3, while 1, 5, 9 give 5.
                median = values[windowSize / 2];
                result.SetSample(point, median);
            }
        }
        catch
        {
            result = null;
        }
        return result;
    }

    public uint FindIndexOlderThan(TimeSpan age)
    {
        // Returns the index of the first trace whose timestamp is later than now minus age, so the
        // traces before it are the older ones. It returns 0 for an empty set and the trace count
        // when no trace is later than the cutoff.
        if (this.GetLastIndex() < 0)
        {
            return 0U;
        }
        uint result = (uint)(this.GetLastIndex() + 1);
        DateTime threshold = DateTime.Now - age;
        for (int index = 0; index <= this.GetLastIndex(); index++)
        {
            if (threshold < this.Items[index].GetTimestamp())
            {
                result = (uint)index;
                break;
            }
        }
        return result;
    }

    public SignalProfile AverageTrace(uint first, uint last)
    {
        // Averages each point across first..last, with last clamped to lastIndex and the last
        // trace's layout as the template. Levels of 10, 20 and 40 at a point give 70 / 3, about
        // 23.33. A layout mismatch, a null slot in the range or any exception gives null.
        SignalProfile result = null;
        if (this.GetLastIndex() < 0 || (long)first > this.GetLastIndex() || first > last)
        {
            return null;
        }
        if ((long)last > this.GetLastIndex())
        {
            last = (uint)this.GetLastIndex();
        }
        try
        {
            SignalProfile reference = this.Items[(int)last] as SignalProfile;
            result = new SignalProfile(reference.GetStart(), reference.GetStep(), reference.GetLength());
            for (ushort point = 0; point < result.GetLength(); point += 1)
            {
                float sum = 0f;
                for (uint index = first; index <= last; index += 1U)
                {
                    SignalProfile trace = this.Items[(int)index] as SignalProfile;
                    if (point == 0 && !trace.IsSameLayout(result))
                    {
                        return null;
                    }
                    sum += trace.GetLevelCorrected(point, null, false);
                }
                // The divisor is the number of traces in the clamped range, last - first + 1.
                sum /= (float)((long)(last - first + 1U));
                result.SetSample(point, sum);
            }
        }
        catch
        {
            result = null;
        }
        return result;
    }

    public SignalProfile AverageRange(uint first, uint last, double from, double to)
    {
        // Like AverageTrace but only for points between the from and to positions; points outside
        // that span keep whatever the new trace starts with.
        SignalProfile result = null;
        if (this.GetLastIndex() < 0 || (long)first > this.GetLastIndex() || first > last || from > to)
        {
            return null;
        }
        if ((long)last > this.GetLastIndex())
        {
            last = (uint)this.GetLastIndex();
        }
        try
        {
            SignalProfile reference = this.Items[(int)last] as SignalProfile;
            result = new SignalProfile(reference.GetStart(), reference.GetStep(), reference.GetLength());
            // A from at or below the start, or a to at or beyond start plus range, is treated as
            // open on that side.
            if (from <= result.GetStart())
            {
                from = 0.0;
            }
            if (to >= result.GetStart() + result.GetRange())
            {
                to = 0.0;
            }
            // 0.0 marks an open end, so an explicit from or to of exactly 0.0 also counts as open.
            // IndexOf turns an inner position into a point index, and endPoint is exclusive; a
            // fully open span covers points 0..GetLength()-1.
            ushort startPoint = (from == 0.0) ? (ushort)0 : result.IndexOf(from);
            ushort endPoint = (to == 0.0) ? result.GetLength() : result.IndexOf(to);
            for (ushort point = startPoint; point < endPoint; point += 1)
            {
                float sum = 0f;
                for (uint index = first; index <= last; index += 1U)
                {
                    SignalProfile trace = this.Items[(int)index] as SignalProfile;
                    // The layout check runs on the first point of the span rather than on point 0.
                    if (point == startPoint && !trace.IsSameLayout(result))
                    {
                        return null;
                    }
                    sum += trace.GetLevelCorrected(point, null, false);
                }
                sum /= (float)((long)(last - first + 1U));
                result.SetSample(point, sum);
            }
        }
        catch
        {
            result = null;
        }
        return result;
    }

    public SignalProfile MaxTrace(uint first, uint last)
    {
        // Per-point maximum over first..last with last clamped to lastIndex. Each point starts at
        // -140, so a level at or below -140 never raises it, and a point where every trace is at
        // or below -140 comes out as -140.
        SignalProfile result = null;
        if (this.GetLastIndex() < 0 || (long)first > this.GetLastIndex() || first > last)
        {
            return null;
        }
        if ((long)last > this.GetLastIndex())
        {
            last = (uint)this.GetLastIndex();
        }
        try
        {
            SignalProfile reference = this.Items[(int)last] as SignalProfile;
            result = new SignalProfile(reference.GetStart(), reference.GetStep(), reference.GetLength());
            for (ushort point = 0; point < result.GetLength(); point += 1)
            {
                float maximum = -140f;
                for (uint index = first; index <= last; index += 1U)
                {
                    SignalProfile trace = this.Items[(int)index] as SignalProfile;
                    if (point == 0 && !trace.IsSameLayout(result))
                    {
                        return null;
                    }
                    float level = trace.GetLevelCorrected(point, null, false);
                    if (maximum < level)
                    {
                        maximum = level;
                    }
                }
                result.SetSample(point, maximum);
            }
        }
        catch
        {
            result = null;
        }
        return result;
    }

    public SignalProfile MaxRange(uint first, uint last, double from, double to)
    {
        // Same maximum as MaxTrace, limited to the span between from and to with the same open-end
        // rules as AverageRange.
        SignalProfile result = null;
        if (this.GetLastIndex() < 0 || (long)first > this.GetLastIndex() || first > last || from > to)
        {
            return null;
        }
        if ((long)last > this.GetLastIndex())
        {
            last = (uint)this.GetLastIndex();
        }
        try
        {
            SignalProfile reference = this.Items[(int)last] as SignalProfile;
            result = new SignalProfile(reference.GetStart(), reference.GetStep(), reference.GetLength());
            if (from <= result.GetStart())
            {
                from = 0.0;
            }
            if (to >= result.GetStart() + result.GetRange())
            {
                to = 0.0;
            }
            ushort startPoint = (from == 0.0) ? (ushort)0 : result.IndexOf(from);
            ushort endPoint = (to == 0.0) ? result.GetLength() : result.IndexOf(to);
            for (ushort point = startPoint; point < endPoint; point += 1)
            {
                float maximum = -140f;
                for (uint index = first; index <= last; index += 1U)
                {
                    SignalProfile trace = this.Items[(int)index] as SignalProfile;
                    if (point == startPoint && !trace.IsSameLayout(result))
                    {
                        return null;
                    }
                    float level = trace.GetLevelCorrected(point, null, false);
                    if (maximum < level)
                    {
                        maximum = level;
                    }
                }
                result.SetSample(point, maximum);
            }
        }
        catch
        {
            result = null;
        }
        return result;
    }

    public SignalProfile MinRange(uint first, uint last, double from, double to)
    {
        // Per-point minimum over the span between from and to, with the open-end rules of
        // AverageRange. Each point starts at 50, so a point where every level is 50 or more
        // reports 50.
        SignalProfile result = null;
        if (this.GetLastIndex() < 0 || (long)first > this.GetLastIndex() || first > last || from > to)
        {
            return null;
        }
        if ((long)last > this.GetLastIndex())
        {
            last = (uint)this.GetLastIndex();
        }
        try
        {
            SignalProfile reference = this.Items[(int)last] as SignalProfile;
            result = new SignalProfile(reference.GetStart(), reference.GetStep(), reference.GetLength());
            if (from <= result.GetStart())
            {
                from = 0.0;
            }
            if (to >= result.GetStart() + result.GetRange())
            {
                to = 0.0;
            }
            ushort startPoint = (from == 0.0) ? (ushort)0 : result.IndexOf(from);
            ushort endPoint = (to == 0.0) ? result.GetLength() : result.IndexOf(to);
            for (ushort point = startPoint; point < endPoint; point += 1)
            {
                float minimum = 50f;
                for (uint index = first; index <= last; index += 1U)
                {
                    SignalProfile trace = this.Items[(int)index] as SignalProfile;
                    if (point == startPoint && !trace.IsSameLayout(result))
                    {
                        return null;
                    }
                    float level = trace.GetLevelCorrected(point, null, false);
                    if (minimum > level)
                    {
                        minimum = level;
                    }
                }
                result.SetSample(point, minimum);
            }
        }
        catch
        {
            result = null;
        }
        return result;
    }

    public SignalProfile MinTrace(uint first, uint last, double from, double to)
    {
        // Computes the same span-limited minimum as MinRange, starting each point at 50 and using
        // the same open-end rules.
        SignalProfile result = null;
        if (this.GetLastIndex() < 0 || (long)first > this.GetLastIndex() || first > last || from > to)
        {
            return null;
        }
        if ((long)last > this.GetLastIndex())
        {
            last = (uint)this.GetLastIndex();
        }
        try
        {
            SignalProfile reference = this.Items[(int)last] as SignalProfile;
            result = new SignalProfile(reference.GetStart(), reference.GetStep(), reference.GetLength());
            if (from <= result.GetStart())
            {
                from = 0.0;
            }
            if (to >= result.GetStart() + result.GetRange())
            {
                to = 0.0;
            }
            ushort startPoint = (from == 0.0) ? (ushort)0 : result.IndexOf(from);
            ushort endPoint = (to == 0.0) ? result.GetLength() : result.IndexOf(to);
            for (ushort point = startPoint; point < endPoint; point += 1)
            {
                float minimum = 50f;
                for (uint index = first; index <= last; index += 1U)
                {
                    SignalProfile trace = this.Items[(int)index] as SignalProfile;
                    if (point == startPoint && !trace.IsSameLayout(result))
                    {
                        return null;
                    }
                    float level = trace.GetLevelCorrected(point, null, false);
                    if (minimum > level)
                    {
                        minimum = level;
                    }
                }
                result.SetSample(point, minimum);
            }
        }
        catch
        {
            result = null;
        }
        return result;
    }

    public bool ExportCsv(string path, char separator, CalibrationTable calibration)
    {
        // Writes header lines, a column header of point positions, then one row per trace with its
        // index, three timestamp renderings and every point's level, corrected through calibration
        // when one is given. Rows stop at the first trace whose layout differs from the first
        // trace. Any exception during writing gives false.
        if (this.GetLastIndex() < 0 || this.Items == null)
        {
            return false;
        }
        SignalProfile reference = this.Items[0] as SignalProfile;
        if (reference.GetLength() == 0)
        {
            return false;
        }
        try
        {
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;
            using (StreamWriter streamWriter = new StreamWriter(path, false, new UTF8Encoding(false)))
            {
                streamWriter.WriteLine(ObfuscatedStringCache.GetString(667394701) + BoundedRecordList.GetDefaultVersionTag());
                streamWriter.WriteLine(ObfuscatedStringCache.GetString(667394735) + reference.GetStart().ToString(ObfuscatedStringCache.GetString(667394285), invariantCulture) + ObfuscatedStringCache.GetString(667394759));
                // The step is written multiplied by 1000.
                streamWriter.WriteLine(ObfuscatedStringCache.GetString(667394761) + (reference.GetStep() * 1000.0).ToString(ObfuscatedStringCache.GetString(667394285), invariantCulture) + ObfuscatedStringCache.GetString(667394784));
                streamWriter.WriteLine(ObfuscatedStringCache.GetString(667394794) + (GetLastIndex() + 1).ToString(invariantCulture));
                streamWriter.WriteLine(ObfuscatedStringCache.GetString(667394829) + reference.GetLength().ToString(invariantCulture));
                // The capacity assumes about 9 characters per point plus 32 for the leading
                // columns; the builder grows if needed.
                StringBuilder headerLine = new StringBuilder(32 + (int)reference.GetLength() * 9);
                headerLine.Append(ObfuscatedStringCache.GetString(667391416)).Append(separator).Append(ObfuscatedStringCache.GetString(667394851)).Append(separator).Append(ObfuscatedStringCache.GetString(667394870)).Append(separator).Append(ObfuscatedStringCache.GetString(667394873));
                for (ushort point = 0; point < reference.GetLength(); point += 1)
                {
                    // Point i sits at start + i * step; with a start of 88.0 and a step of 0.05,
                    // point 5 is at 88.25.
                    double position = reference.GetStart() + (double)point * reference.GetStep();
                    headerLine.Append(separator).Append(position.ToString(ObfuscatedStringCache.GetString(667394900), invariantCulture));
                }
                streamWriter.WriteLine(headerLine.ToString());
                for (int index = 0; index <= this.GetLastIndex(); index++)
                {
                    SignalProfile trace = this.Items[index] as SignalProfile;
                    if (!trace.IsSameLayout(reference))
                    {
                        break;
                    }
                    streamWriter.Write(index.ToString(invariantCulture));
                    streamWriter.Write(separator);
                    streamWriter.Write(trace.GetTimestamp().ToString(ObfuscatedStringCache.GetString(667394904), invariantCulture));
                    streamWriter.Write(separator);
                    streamWriter.Write(trace.GetTimestamp().ToString(ObfuscatedStringCache.GetString(667394921), invariantCulture));
                    streamWriter.Write(separator);
                    streamWriter.Write(trace.GetTimestamp().ToString(ObfuscatedStringCache.GetString(667394936), invariantCulture));
                    streamWriter.Write(separator);
                    for (ushort point = 0; point < reference.GetLength(); point += 1)
                    {
                        double value = (double)trace.GetLevelCorrected(point, calibration, calibration != null);
                        streamWriter.Write(value.ToString(ObfuscatedStringCache.GetString(667394285), invariantCulture));
                        // No separator follows the last point, so each row ends right before its
                        // newline.
                        if ((int)point != (int)(reference.GetLength() - 1))
                        {
                            streamWriter.Write(separator);
                        }
                    }
                    streamWriter.WriteLine();
                }
            }
        }
        catch
        {
            return false;
        }
        return true;
    }

    public bool SaveBinary(string path, string title, string description, CalibrationTable calibration, string notes, string positionInfo)
    {
        if (this.GetLastIndex() < 0)
        {
            return false;
        }
        // Writes a header, then every trace record gzip-compressed in memory, preceded by the
        // uncompressed and compressed payload lengths. The header is written twice: first with the
        // full count, then again from offset 0 with the number of records actually written, which
        // is lower when writing stops at the first trace with a different layout.
        SignalProfile reference = this.Items[0] as SignalProfile;
        int written = 0;
        bool isStandard = reference.IsStandardLength();
        bool result;
        using (FileStream fileStream = new FileStream(path, FileMode.Create))
        {
            using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
            {
                binaryWriter.Write(BoundedRecordList.GetDefaultVersionTag());
                // Flag 4 for standard-length traces and 1 otherwise; SaveToFile sets FormatFlags
                // the same way.
                binaryWriter.Write((ushort)(isStandard ? 4 : 1));
                binaryWriter.Write((double)reference.GetStart());
                binaryWriter.Write((double)reference.GetStep());
                binaryWriter.Write((uint)this.GetCount());
                binaryWriter.Write(reference.GetLength());
                binaryWriter.Write(description);
                binaryWriter.Write(title);
                binaryWriter.Write(notes);
                binaryWriter.Write(positionInfo);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (GZipStream gzipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
                    {
                        int uncompressedLength = 0;
                        using (BinaryWriter payloadWriter = new BinaryWriter(gzipStream))
                        {
                            for (int index = 0; index <= this.GetLastIndex(); index++)
                            {
                                SignalProfile trace = this.Items[index] as SignalProfile;
                                if (!trace.IsSameLayout(reference))
                                {
                                    break;
                                }
                                string timestampText = trace.GetTimestamp().ToString(ObfuscatedStringCache.GetString(667413252));
                                // Each text field is an int length followed by ASCII bytes, the
                                // layout that ReadTimestampText and ReadAsciiField read back.
                                payloadWriter.Write(timestampText.Length);
                                byte[] timestampBytes = Encoding.ASCII.GetBytes(timestampText);
                                payloadWriter.Write(timestampBytes, 0, timestampBytes.Length);
                                // uncompressedLength tracks the payload size: 4 bytes per length
                                // prefix, the text bytes, and 8 bytes per point, so 1,024 points
                                // add 8,192 bytes per trace.
                                uncompressedLength += timestampBytes.Length + 4;
                                string coordinatesText = trace.CoordinatesText();
                                payloadWriter.Write(coordinatesText.Length);
                                byte[] coordinatesBytes = Encoding.ASCII.GetBytes(coordinatesText);
                                payloadWriter.Write(coordinatesBytes, 0, coordinatesBytes.Length);
                                uncompressedLength += coordinatesBytes.Length + 4;
                                string qualityText = trace.QualityText();
                                payloadWriter.Write(qualityText.Length);
                                byte[] qualityBytes = Encoding.ASCII.GetBytes(qualityText);
                                payloadWriter.Write(qualityBytes, 0, qualityBytes.Length);
                                uncompressedLength += qualityBytes.Length + 4;
                                written++;
                                for (ushort point = 0; point < reference.GetLength(); point += 1)
                                {
                                    payloadWriter.Write((double)trace.GetLevelCorrected(point, calibration, calibration != null));
                                }
                                uncompressedLength += 8 * (int)reference.GetLength();
                            }
                        }
                        // Disposing the payload writer also closed the gzip stream, which flushed
                        // all compressed bytes into memoryStream; memoryStream stays open because
                        // the gzip stream was created with leaveOpen.
                        memoryStream.Position = 0L;
                        byte[] compressed = new byte[memoryStream.Length];
                        memoryStream.Read(compressed, 0, compressed.Length);
                        binaryWriter.Write(uncompressedLength);
                        binaryWriter.Write(compressed.Length);
                        binaryWriter.Write(compressed, 0, compressed.Length);
                    }
                    // Rewriting the same leading fields puts written over the earlier count field
                    // at the same offset; the uint and the int both take four bytes.
                    fileStream.Seek(0L, SeekOrigin.Begin);
                    binaryWriter.Write(BoundedRecordList.GetDefaultVersionTag());
                    binaryWriter.Write((ushort)(isStandard ? 4 : 1));
                    binaryWriter.Write((double)reference.GetStart());
                    binaryWriter.Write((double)reference.GetStep());
                    binaryWriter.Write(written);
                    result = true;
                }
            }
        }
        return result;
    }

    public bool SaveToFile(string path, string title, string description, CalibrationTable calibration, string notes, string positionInfo, string userField1, string userField2)
    {
        // Saves as a recording through RfesFile.ExportRecording. Empty title, description, notes
        // or position text are replaced with fixed defaults. Any exception gives false, and the
        // lock is held from compression through export.
        if (string.IsNullOrEmpty(path))
        {
            return false;
        }
        if (this.GetLastIndex() < 0)
        {
            return false;
        }
        string titleText = (string.IsNullOrEmpty(title) ? ObfuscatedStringCache.GetString(667394946) : title);
        string descriptionText = (string.IsNullOrEmpty(description) ? ObfuscatedStringCache.GetString(667394974) : description);
        string notesText = (string.IsNullOrEmpty(notes) ? ObfuscatedStringCache.GetString(667413025) : notes);
        string positionText = (string.IsNullOrEmpty(positionInfo) ? ObfuscatedStringCache.GetString(667413025) : positionInfo);
        bool result;
        try
        {
            Monitor.Enter(this);
            SignalProfile reference = this.Items[0] as SignalProfile;
            if (reference == null)
            {
                result = false;
            }
            else
            {
                // Packs every trace (keepRecent 0) into blocks of up to 131,072 bytes, partial
                // blocks included, without releasing samples; the result and log are not checked.
                this.CompressTraces(out string compressLog, 0, 131072, false, false, true);
                if (this.GetHeader() == null)
                {
                    this.SetHeader(new FileHeader());
                }
                FileHeader fileHeader = this.GetHeader();
                fileHeader.Title = titleText;
                fileHeader.Description = descriptionText;
                fileHeader.Notes = notesText;
                fileHeader.PositionInfo = positionText;
                fileHeader.UserField1 = userField1;
                fileHeader.UserField2 = userField2;
                // The header takes its point count from TryGetSampleCount and its layout from the
                // first trace.
                if (this.TryGetSampleCount(out ushort points) && points > 0)
                {
                    fileHeader.PointCount = points;
                }
                if (this.GetLastIndex() >= 0)
                {
                    fileHeader.TraceCount = (ushort)(GetLastIndex() + 1);
                }
                fileHeader.StartValue = (float)reference.GetStart();
                fileHeader.StepValue = (float)reference.GetStep();
                fileHeader.TimeBase = reference.IsStandardLength() ? TimeBase.Standard : TimeBase.Extended;
                fileHeader.AcquisitionMode = AcquisitionMode.HasPerSweepMeta;
                // Milliseconds since the Unix epoch times 1,000,000 give nanoseconds with
                // millisecond precision.
                fileHeader.TimestampNanos = (ulong)(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1000000L);
                fileHeader.FormatFlags = (ushort)(reference.IsStandardLength() ? 4 : 1);
                fileHeader.HasMetadata = true;
                fileHeader.Compression = CompressionMode2.DeltaSplitDeflate;
                CompressionOptions options = new CompressionOptions
                {
                    BufferSize = 131072,
                    SweepMode = SampleFormat.SBM0_DEF_SWEEP,
                    Destination = DataSink.None,
                    Enabled = true,
                    Strategy = CompressionMode2.DeltaSplitDeflate
                };
                result = RfesFile.ExportRecording(path, this, options, false, out string exportLog);
            }
        }
        catch
        {
            result = false;
        }
        finally
        {
            Monitor.Exit(this);
        }
        return result;
    }

    public bool LoadFile(string path, out string message, out ushort validCount)
    {
        // Tries the gzip binary format first; when ReadBinaryFile returns false, for example on an
        // unknown version tag, the file is imported as a recording instead. An exception from
        // ReadBinaryFile, such as a truncated file, ends the load with its message and does not
        // fall back.
        message = string.Empty;
        bool loaded = true;
        validCount = 0;
        try
        {
            if (ReadBinaryFile(path, out string title, out string description, out string notes, out string positionInfo, out validCount))
            {
                // After a binary load the header is created if needed and filled from the read
                // texts and the first trace.
                if (this.GetHeader() == null)
                {
                    this.SetHeader(new FileHeader());
                }
                this.GetHeader().Title = title;
                this.GetHeader().Description = description;
                this.GetHeader().Notes = notes;
                this.GetHeader().PositionInfo = positionInfo;
                if (this.TryGetSampleCount(out ushort points) && points > 0)
                {
                    this.GetHeader().PointCount = points;
                }
                if (this.GetLastIndex() >= 0)
                {
                    this.GetHeader().TraceCount = (ushort)(this.GetLastIndex() + 1);
                }
                SignalProfile first = this.GetTrace(0);
                if (first != null)
                {
                    this.GetHeader().StartValue = (float)first.GetStart();
                    this.GetHeader().StepValue = (float)first.GetStep();
                }
                message = ObfuscatedStringCache.GetString(667394987);
                loaded = true;
            }
            else
            {
                loaded = RfesFile.ImportRecording(path, this, true, out string importLog, 10);
                message = importLog;
                if (loaded)
                {
                    // A successful import also needs a header; validCount is counted only when the
                    // header has metadata and its position text is not empty once a fixed
                    // placeholder is removed and whitespace trimmed.
                    loaded = (this.GetHeader() != null);
                }
                if (loaded && this.GetHeader().HasMetadata && !string.IsNullOrEmpty(this.GetHeader().PositionInfo.Replace(ObfuscatedStringCache.GetString(667413025), string.Empty).Trim()))
                {
                    validCount = this.CountFlagged();
                }
            }
        }
        catch (Exception ex)
        {
            message = ex.Message;
            loaded = false;
        }
        return loaded;
    }

    public bool ReadBinaryFile(string path, out string title, out string description, out string notes, out string positionInfo, out ushort validCount)
    {
        // Reads the layout SaveBinary writes plus older levels parsed from the version tag: level
        // 1 has a 16-bit trace count and no texts, levels 1 and 2 store samples directly after the
        // header, later levels wrap them in length-prefixed gzip, and level 7 and up add notes,
        // position and per-trace coordinate and quality fields. The store is rebuilt through
        // ResetStore and AddTrace. Read errors propagate after the file is closed.
        TraceSet.LoadState state = default(TraceSet.LoadState);
        description = ObfuscatedStringCache.GetString(667395031);
        title = ObfuscatedStringCache.GetString(667395074);
        notes = ObfuscatedStringCache.GetString(667413025);
        positionInfo = ObfuscatedStringCache.GetString(667413025);
        validCount = 0;
        BinaryReader binaryReader = null;
        FileStream fileStream = null;
        bool result;
        try
        {
            // A 1 MB buffer with SequentialScan suits the single forward pass.
            fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 1048576, FileOptions.SequentialScan);
            binaryReader = new BinaryReader(fileStream, Encoding.ASCII, true);
            string versionTag = binaryReader.ReadString();
            if (!IsValidVersionTag(versionTag))
            {
                result = false;
            }
            else
            {
                state.FormatLevel = BoundedRecordList.ParseVersion(versionTag);
                // Levels below 6 carry no mode field, so Normal is assumed.
                if (state.FormatLevel < 6)
                {
                    this.SetMode(BoundedRecordList.FileVersion.Normal);
                }
                else
                {
                    this.SetMode((BoundedRecordList.FileVersion)binaryReader.ReadUInt16());
                }
                double start = binaryReader.ReadDouble();
                double step = binaryReader.ReadDouble();
                uint traceCount = (state.FormatLevel == 1) ? binaryReader.ReadUInt16() : binaryReader.ReadUInt32();
                ushort points = binaryReader.ReadUInt16();
                if (state.FormatLevel != 1)
                {
                    description = ObfuscatedStringCache.GetString(667395112) + binaryReader.ReadString();
                    title = ObfuscatedStringCache.GetString(667395112) + binaryReader.ReadString();
                    // For levels 2 and 3, only the text after a fixed marker plus ten characters
                    // is kept; a marker at position 4 keeps the text from position 15.
                    if (state.FormatLevel == 2 || state.FormatLevel == 3)
                    {
                        int titleMarker = title.IndexOf(ObfuscatedStringCache.GetString(667395130), StringComparison.Ordinal);
                        if (titleMarker >= 0 && titleMarker + 1 + 10 <= title.Length)
                        {
                            title = title.Substring(titleMarker + 1 + 10);
                        }
                        int descriptionMarker = description.IndexOf(ObfuscatedStringCache.GetString(667395130), StringComparison.Ordinal);
                        if (descriptionMarker >= 0 && descriptionMarker + 1 + 10 <= description.Length)
                        {
                            description = description.Substring(descriptionMarker + 1 + 10);
                        }
                    }
                }
                // Files with more traces than a ushort can count, or level-5-and-older files whose
                // description contains a fixed marker, are refused with false.
                if (traceCount > ushort.MaxValue || (state.FormatLevel < 5 && description.Contains(ObfuscatedStringCache.GetString(667406277))))
                {
                    result = false;
                }
                else
                {
                    bool hasMetadata = title.Contains(ObfuscatedStringCache.GetString(667395147));
                    if ((state.FormatLevel == 6 || state.FormatLevel == 7) && title.Contains(ObfuscatedStringCache.GetString(667395178)))
                    {
                        hasMetadata = true;
                        title = title.Replace(ObfuscatedStringCache.GetString(667395178), ObfuscatedStringCache.GetString(667395147));
                    }
                    hasMetadata = true;
                    if (hasMetadata || state.FormatLevel >= 8)
                    {
                        // Notes and position exist only from level 7 on; earlier levels get a
                        // fixed placeholder for both.
                        if (state.FormatLevel >= 7)
                        {
                            notes = binaryReader.ReadString();
                            positionInfo = binaryReader.ReadString();
                        }
                        else
                        {
                            notes = ObfuscatedStringCache.GetString(667413025);
                            positionInfo = ObfuscatedStringCache.GetString(667413025);
                        }
                    }
                    this.ResetStore();
                    // ResetStore allocated MaxCount slots, and Items is then replaced by exactly
                    // traceCount slots, so the set is full once every trace is added.
                    this.Items = new SignalProfile[(int)traceCount];
                    state.Reader = binaryReader;
                    Stream compressedStream = null;
                    int compressedLength = 0;
                    if (state.FormatLevel != 1 && state.FormatLevel != 2)
                    {
                        // The first int, the uncompressed length, is skipped; the second bounds
                        // the gzip input so decompression stops at the end of the compressed
                        // payload.
                        binaryReader.ReadInt32();
                        compressedLength = binaryReader.ReadInt32();
                        // LimitedStream leaves the file stream open, so disposing the gzip stream
                        // does not close the file.
                        GZipStream gzipStream = new GZipStream(new LimitedStream(fileStream, (long)compressedLength, true), CompressionMode.Decompress, false);
                        compressedStream = gzipStream;
                        state.Reader = new BinaryReader(gzipStream, Encoding.ASCII, false);
                    }
                    // Levels of 999 and above store each sample as a 16-bit integer instead of a
                    // double.
                    bool shortSamples = state.FormatLevel >= 999;
                    for (uint traceIndex = 0U; traceIndex < traceCount; traceIndex += 1U)
                    {
                        ushort tracePoints = points;
                        // In Legacy mode, levels 1 to 3 hold one more point per trace than the
                        // header states; a header of 1,024 reads 1,025 samples.
                        if (this.GetMode() == BoundedRecordList.FileVersion.Legacy && (state.FormatLevel == 1 || state.FormatLevel == 2 || state.FormatLevel == 3))
                        {
                            tracePoints += 1;
                        }
                        SignalProfile trace = new SignalProfile((double)((float)start), (double)((float)step), tracePoints);
                        if (state.FormatLevel == 1)
                        {
                            // Level 1 stores no timestamps, so every trace gets the same fixed
                            // date.
                            trace.SetTimestamp(new DateTime(2000, 1, 1));
                        }
                        else
                        {
                            string timestampText = TraceSet.ReadTimestampText(ref state);
                            if (!string.IsNullOrEmpty(timestampText))
                            {
                                // The text is read in the format it was written in, else by
                                // DateTime.Parse; an empty field leaves the timestamp unset.
                                trace.SetTimestamp(TraceSet.ParseTimestamp(timestampText));
                            }
                        }
                        if (hasMetadata || state.FormatLevel >= 8)
                        {
                            if (state.FormatLevel >= 7)
                            {
                                string coordinatesText = TraceSet.ReadAsciiField(ref state);
                                trace.ParseCoordinates(coordinatesText);
                                if (trace.IsValid())
                                {
                                    // validCount counts traces for which IsValid holds after their
                                    // coordinates are parsed.
                                    validCount++;
                                }
                                string qualityText = TraceSet.ReadAsciiField(ref state);
                                trace.ParseQuality(qualityText);
                            }
                            else
                            {
                                trace.ParseCoordinates(ObfuscatedStringCache.GetString(667413025));
                                trace.ParseQuality(ObfuscatedStringCache.GetString(667413025));
                            }
                        }
                        float level = 0f;
                        if (!shortSamples)
                        {
                            for (ushort point = 0; point < tracePoints; point += 1)
                            {
                                level = (float)state.Reader.ReadDouble();
                                trace.SetSample(point, level);
                            }
                        }
                        else
                        {
                            for (ushort point = 0; point < tracePoints; point += 1)
                            {
                                level = (float)state.Reader.ReadInt16();
                                trace.SetSample(point, level);
                            }
                        }
                        // AddTrace makes each trace owned by this set and folds it into the merged
                        // trace; its result is not checked.
                        this.AddTrace(trace, true, out string addLog);
                    }
                    compressedStream?.Dispose();
                    result = true;
                }
            }
        }
        finally
        {
            // Only the file-level reader and stream are closed here; the gzip stream was disposed
            // above once every trace was read.
            binaryReader?.Dispose();
            fileStream?.Dispose();
        }
        return result;
    }

    public void GetValueRange(out double maximum, out double minimum, CalibrationTable calibration)
    {
        // Scans every point of every filled trace for the highest and lowest corrected level. The
        // starting values of -240 and 150 come back unchanged when the set is empty, and the point
        // count of Items[0] is used for every trace.
        maximum = -240.0;
        minimum = 150.0;
        if (this.GetLastIndex() < 0)
        {
            return;
        }
        for (uint index = 0U; (long)index <= (long)this.GetLastIndex(); index += 1U)
        {
            for (ushort point = 0; point < this.Items[0].GetLength(); point += 1)
            {
                double value = (double)((SignalProfile)Items[(int)index]).GetLevelCorrected(point, calibration, calibration != null);
                if (maximum < value)
                {
                    maximum = value;
                }
                if (minimum > value)
                {
                    minimum = value;
                }
            }
        }
    }

    public void SetSingleTrace(SignalProfile trace)
    {
        // Replaces everything with one trace, which also gives the new merged trace its layout.
        ResetStore();
        AddTrace(trace, true, out string addLog);
    }

    public bool IsFull2()
    {
        // For sets with MaxCount above 10, the set counts as full once 10 traces are flagged
        // valid; for smaller sets every slot must be flagged, so MaxCount 5 needs all 5.
        if (GetCount() == 0)
        {
            return false;
        }
        int flagged = (int)CountFlagged();
        if (MaxCount > 10)
        {
            return flagged >= 10;
        }
        return flagged == (int)MaxCount;
    }

    public ushort CountFlagged()
    {
        // Counts traces for which IsValid holds among the first GetCount() slots; every one of
        // those slots must hold a SignalProfile.
        if (GetCount() == 0)
        {
            return 0;
        }
        ushort count = 0;
        for (ushort index = 0; index < GetCount(); index += 1)
        {
            if (((SignalProfile)this.Items[(int)index]).IsValid())
            {
                count += 1;
            }
        }
        return count;
    }

    /// <summary>
    /// Reads a time stamp in the format the legacy writers (this class and SignalRecording) write it
    /// in, in the current culture, else by DateTime.Parse, which throws on text it cannot read.
    /// </summary>
    internal static DateTime ParseTimestamp(string text)
    {
        DateTime stamp;
        if (!DateTime.TryParseExact(text, ObfuscatedStringCache.GetString(667413252), CultureInfo.CurrentCulture, DateTimeStyles.None, out stamp))
        {
            stamp = DateTime.Parse(text);
        }
        return stamp;
    }

    private static string ReadTimestampText(ref TraceSet.LoadState state)
    {
        // At level 2 and below the leading int is read and ignored and a length-prefixed .NET
        // string follows; later levels use that int as the byte count of ASCII text, as SaveBinary
        // writes it.
        int length = state.Reader.ReadInt32();
        if (state.FormatLevel <= 2)
        {
            return state.Reader.ReadString();
        }
        // A zero or negative length yields an empty string without reading further bytes.
        if (length <= 0)
        {
            return string.Empty;
        }
        byte[] bytes = state.Reader.ReadBytes(length);
        return Encoding.ASCII.GetString(bytes);
    }

    private static string ReadAsciiField(ref TraceSet.LoadState state)
    {
        // Reads an int length and then that many bytes as ASCII; a zero or negative length yields
        // an empty string without reading more.
        int length = state.Reader.ReadInt32();
        if (length <= 0)
        {
            return string.Empty;
        }
        byte[] bytes = state.Reader.ReadBytes(length);
        return Encoding.ASCII.GetString(bytes);
    }

    /// <summary>
    /// Read-only, forward-only view that ends after a fixed number of bytes of the inner stream, so
    /// a decompressor over it sees end of data at the payload boundary even though the file
    /// continues. Position counts bytes read through this view, not the inner stream's position.
    /// </summary>
    private sealed class LimitedStream : Stream
    {
        private readonly Stream inner;
        private readonly long limit;
        private long position;
        /// <summary>
        /// When true, disposing this view leaves the inner stream open.
        /// </summary>
        private readonly bool leaveOpen;

        public LimitedStream(Stream source, long length, bool leaveOpen)
        {
            // A null source or a negative length is rejected when the view is built.
            this.inner = source ?? throw new ArgumentNullException(ObfuscatedStringCache.GetString(667391569));
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException(ObfuscatedStringCache.GetString(667391588));
            }
            this.limit = length;
            this.leaveOpen = leaveOpen;
        }

        public override bool CanRead
        {
            get
            {
                return this.inner.CanRead;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        public override long Length
        {
            get
            {
                return this.limit;
            }
        }

        public override long Position
        {
            get
            {
                return this.position;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Example: with a limit of 100, 90 bytes already read and a request for 32, at most 10 are
        /// read and later calls return 0. A short read from the inner stream advances position only
        /// by the bytes actually read.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (position >= limit)
            {
                return 0;
            }
            long remaining = limit - position;
            if (count > remaining)
            {
                count = (int)remaining;
            }
            int read = inner.Read(buffer, offset, count);
            position += read;
            return read;
        }

        protected override void Dispose(bool disposing)
        {
            // The inner stream is disposed only when leaveOpen is false.
            if (disposing && !leaveOpen)
            {
                inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Snapshot returned by GetStatistics; BlockTotal and BlockCount both hold the current block
    /// count.
    /// </summary>
    public struct StoreStats
    {
        public int BlockTotal;
        /// <summary>
        /// Copied from createdBlocks.
        /// </summary>
        public int MergedBlockCount;
        /// <summary>
        /// Traces that have samples but no peak index.
        /// </summary>
        public int UncompressedTraceCount;
        public long CompressMicros;
        public int BlockCount;
        public long DecompressMicros;
        public int DecompressCount;
        public long RawBytes;
        public long CompressedBytes;
        /// <summary>
        /// Raw block bytes minus compressed block bytes; it can be negative.
        /// </summary>
        public long SavedBytes;
        /// <summary>
        /// Sample bytes still held by traces that are already in a block.
        /// </summary>
        public long CompressedRawBytes;
        public int CompressedRunCount;
    }

    /// <summary>
    /// Fields of the 16-byte block prefix, in the order WriteBlockHeader writes them.
    /// </summary>
    private struct BlockHeader
    {
        public ushort FormatVersion;
        public ushort Flags;
        public int Points;
        public int TraceCount;
    }
}
