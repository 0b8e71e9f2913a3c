/// <summary>
/// Fixed-size ring of received bytes with helpers for text lines. Writers append through TryWrite.
/// Readers peek at or consume from head with ReadBytes, ReadString and Skip, and find CR LF pairs
/// or a marker pattern by offsets counted from head, which MatchesAt wraps with a modulo. head is
/// the next byte to read, tail the next free slot and count the number of bytes stored; every
/// consuming call moves head and lowers count through Advance. Text uses the single-byte code page
/// 28591, so each char is one byte, which is why StartsWith compares value.Length with count.
/// </summary>
internal sealed class CircularBuffer
{
    private readonly byte[] _Queue;

    private int head;

    private int tail;

    private int count;

    public CircularBuffer(int capacity)
    {
        _Queue = new byte[capacity];
        head = 0;
        tail = 0;
        count = 0;
    }

    /// <summary>
    /// Marker searched for by TryStripByteOrderMark: the first byte is scanned for, then the
    /// remaining bytes are matched after it.
    /// </summary>
    private static readonly byte[] byteOrderMark = new byte[] { 255, 254, 255, 254, 0 };

    private static readonly byte[] byteOrderMarkTail = new byte[] { byteOrderMark[1], byteOrderMark[2], byteOrderMark[3], byteOrderMark[4] };

    private static readonly byte byteOrderMarkLead = byteOrderMark[0];

    /// <summary>
    /// CR LF, the pair used by IndexOfNewline, StartsWithNewline and the trailing skip in
    /// ReadString.
    /// </summary>
    private static readonly byte[] newline = new byte[] { 13, 10 };

    public int GetCapacity()
    {
        return _Queue.Length;
    }

    public int GetCount()
    {
        return count;
    }

    public bool IsFull()
    {
        return count == _Queue.Length;
    }

    public bool IsEmpty()
    {
        return count == 0;
    }

    public int GetFreeSpace()
    {
        return GetCapacity() - GetCount();
    }

    public bool TryWrite(byte[] data, int length)
    {
        try
        {
            // Rejects a write that needs more than the free space or more bytes than data holds.
            // Stored bytes are never overwritten, so a full buffer refuses every non-empty write.
            if (length > GetCapacity() - count || data.Length < length)
            {
                return false;
            }
            // The copy splits at the end of the array. Example: with capacity 8, tail 6 and length
            // 4, bytes 0–1 of data go to slots 6–7, bytes 2–3 go to slots 0–1, and tail becomes 2.
            int num = System.Math.Min(length, GetCapacity() - tail);
            System.Array.Copy(data, 0, _Queue, tail, num);
            if (length > num)
            {
                System.Array.Copy(data, num, _Queue, 0, length - num);
            }
            CommitWrite(length);
        }
        catch
        {
            // Any exception, such as null data or a negative length, returns false. It happens
            // before CommitWrite, so head, tail and count stay as they were.
            return false;
        }
        return true;
    }

    public void Clear()
    {
        head = 0;
        tail = 0;
        count = 0;
    }

    public bool StartsWith(string value)
    {
        if (value.Length > count)
        {
            return false;
        }
        byte[] bytes = System.Text.Encoding.GetEncoding(28591).GetBytes(value);
        // The comparison wraps: with capacity 8, head 6 and three bytes, slots 6 and 7 are
        // checked, then slot 0.
        int num = System.Math.Min(bytes.Length, GetCapacity() - head);
        for (int i = 0; i < num; i++)
        {
            if (_Queue[head + i] != bytes[i])
            {
                return false;
            }
        }
        for (int j = num; j < bytes.Length; j++)
        {
            if (_Queue[j - num] != bytes[j])
            {
                return false;
            }
        }
        return true;
    }

    public System.ReadOnlyMemory<byte> ReadBytes(int size, bool peekOnly)
    {
        if (size <= 0 || size > count)
        {
            return System.ReadOnlyMemory<byte>.Empty;
        }
        // A contiguous run is returned as a slice built on the internal array at head. A run that
        // wraps is copied into a new array of size bytes. With peekOnly, head stays put either
        // way.
        if (head + size <= GetCapacity())
        {
            System.ReadOnlyMemory<byte> result = new System.ReadOnlyMemory<byte>(_Queue, head, size);
            if (!peekOnly)
            {
                Advance(size);
            }
            return result;
        }
        int num = GetCapacity() - head;
        int num2 = size - num;
        byte[] array = new byte[size];
        System.Array.Copy(_Queue, head, array, 0, num);
        System.Array.Copy(_Queue, 0, array, num, num2);
        if (!peekOnly)
        {
            Advance(size);
        }
        return new System.ReadOnlyMemory<byte>(array);
    }

    /// <summary>
    /// Reads the bytes from offset skip up to offset length, counted from head, as the one or two
    /// pieces of the ring they lie in: the second piece is there only when the run wraps past the
    /// end of the array. Without peekOnly the whole length, skipped bytes included, is consumed.
    /// The pieces are views on the ring, valid until it is written again.
    /// </summary>
    public bool TryReadSpans(out ByteSpanPair spans, int length, int skip, bool peekOnly)
    {
        spans = default(ByteSpanPair);
        if (length <= 0 || length > count || skip < 0 || skip > length)
        {
            return false;
        }
        int start = (head + skip) % GetCapacity();
        int size = length - skip;
        int first = System.Math.Min(size, GetCapacity() - start);
        System.ReadOnlyMemory<byte>? second = null;
        if (size > first)
        {
            second = new System.ReadOnlyMemory<byte>(_Queue, 0, size - first);
        }
        spans = new ByteSpanPair(new System.ReadOnlyMemory<byte>(_Queue, start, first), second);
        if (!peekOnly)
        {
            Advance(length);
        }
        return true;
    }

    public bool Skip(int size)
    {
        if (size <= 0 || size > count)
        {
            return false;
        }
        Advance(size);
        return true;
    }

    public string ReadString(int size, bool peekOnly)
    {
        if (size <= 0 || size > count)
        {
            return string.Empty;
        }
        int num = head;
        int i;
        // Leading zero bytes inside the window are skipped, and i counts what remains. Zeros after
        // the first non-zero byte stay in the string. An all-zero window returns an empty string
        // but is still consumed unless peeking.
        for (i = size; i > 0 && _Queue[num] == 0; num = (num + 1) % GetCapacity(), i--) { }
        if (i == 0)
        {
            if (!peekOnly)
            {
                Advance(size);
            }
            return string.Empty;
        }
        string result = ((num + i <= GetCapacity()) ? (System.Text.Encoding.GetEncoding(28591).GetString(_Queue, num, i)) : ReadWrapped(i, num));
        if (!peekOnly)
        {
            // The whole window is consumed, skipped zeros included, and a CR LF right after it is
            // dropped too. Example: for bytes 0, 0, A, B, C, CR, LF with size 5, the result is ABC
            // and count drops by 7.
            Advance(size);
            if (StartsWithNewline(0))
            {
                Advance(2);
            }
        }
        return result;
    }

    private string ReadWrapped(int size, int pos)
    {
        int num = GetCapacity() - pos;
        int num2 = size - num;
        byte[] array = new byte[size];
        System.Array.Copy(_Queue, pos, array, 0, num);
        System.Array.Copy(_Queue, 0, array, num, num2);
        return System.Text.Encoding.GetEncoding(28591).GetString(array);
    }

    private void Advance(int length)
    {
        head = (head + length) % GetCapacity();
        count -= length;
    }

    private void CommitWrite(int length)
    {
        tail = (tail + length) % GetCapacity();
        count = System.Math.Min(count + length, GetCapacity());
        if (count == GetCapacity())
        {
            head = tail;
        }
    }

    public int IndexOfNewline(int start)
    {
        if (count < 2)
        {
            return -1;
        }
        // By default, every offset where a two-byte pair can start is tried, so a count of 10
        // gives offsets 0–8. A start between 1 and count-1 replaces that bound, so it limits how
        // far the search goes rather than where it begins.
        int num = count - newline.Length + 1;
        if (start > 0 && start < count)
        {
            num = start;
        }
        // Offsets are relative to head and are tested in parallel. A match breaks; the lowest
        // offset that broke is the first CR LF (an offset stored by whichever match ran last could
        // be a later one, merging two lines). If nothing matches, -1 is returned.
        System.Threading.Tasks.ParallelLoopResult result = System.Threading.Tasks.Parallel.For(0, num, delegate (int i, System.Threading.Tasks.ParallelLoopState loopState)
        {
            if (MatchesAt(i, newline))
            {
                loopState.Break();
            }
        });
        return result.LowestBreakIteration.HasValue ? (int)result.LowestBreakIteration.Value : -1;
    }

    public bool TryStripByteOrderMark(int size, bool consume, int start)
    {
        // num is the end of the window, capped at count. If fewer bytes are available than the
        // marker's length, or the window ends before start, there is no marker.
        int num = System.Math.Min(count, size + start);
        if (num < byteOrderMark.Length || num < start)
        {
            return false;
        }
        bool success = false;
        int index = -1;
        System.Threading.Tasks.ParallelLoopResult leadResult = System.Threading.Tasks.Parallel.For(start, num, delegate (int i, System.Threading.Tasks.ParallelLoopState loopState)
        {
            int num2 = (head + i) % GetCapacity();
            if (_Queue[num2] == byteOrderMarkLead)
            {
                success = true;
                loopState.Break();
            }
        });
        if (success)
        {
            // Offsets are tested in parallel, so the lowest one that broke is the first lead byte.
            index = (int)leadResult.LowestBreakIteration.Value;
            success = false;
            int next = index + 1;
            // The second pass tests for the remaining marker bytes right after the lead byte found
            // by the first pass.
            System.Threading.Tasks.Parallel.For(next, next + 1, delegate (int j, System.Threading.Tasks.ParallelLoopState loopState)
            {
                if (MatchesAt(j, byteOrderMarkTail))
                {
                    success = true;
                    loopState.Break();
                }
            });
            if (success && consume)
            {
                // Consuming drops everything up to and including the marker, so a marker found at
                // offset 3 removes 3 + 5 = 8 bytes.
                Advance(index + byteOrderMark.Length);
            }
        }
        return success;
    }

    public bool StartsWithNewline(int start)
    {
        if (count < newline.Length || start + newline.Length > count)
        {
            return false;
        }
        return MatchesAt(start, newline);
    }

    private bool MatchesAt(int start, byte[] pattern)
    {
        for (int i = 0; i < pattern.Length; i++)
        {
            // start is a logical offset from head. The modulo maps it into the array, so patterns
            // that straddle the array end still match.
            int num = (head + start + i) % GetCapacity();
            if (_Queue[num] != pattern[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Because the method is Conditional, calls to it are removed unless CIRCQUEUE_DEBUG is defined
    /// where the call is compiled. It prints the text with non-printable chars shown as '.' and,
    /// only if there were any, a per-char listing eight to a line.
    /// </summary>
    [System.Diagnostics.Conditional("CIRCQUEUE_DEBUG")]
    internal void DebugWriteText(string str)
    {
        System.Console.Write(ObfuscatedStringCache.GetString(667338792));
        if (string.IsNullOrEmpty(str))
        {
            System.Console.WriteLine(ObfuscatedStringCache.GetString(667338821));
            return;
        }
        bool flag = false;
        string text = str;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c >= ' ' && c <= '~')
            {
                System.Console.Write(c);
                continue;
            }
            flag = true;
            System.Console.Write('.');
        }
        System.Console.WriteLine();
        if (!flag)
        {
            return;
        }
        System.Console.WriteLine(ObfuscatedStringCache.GetString(667338852));
        int num = 0;
        string text2 = str;
        for (int j = 0; j < text2.Length; j++)
        {
            char c = text2[j];
            System.Console.Write(string.Format(ObfuscatedStringCache.GetString(667338896), (int)c));
            if (c >= ' ' && c <= '~')
            {
                System.Console.Write(string.Format(ObfuscatedStringCache.GetString(667338918), c));
            }
            else
            {
                System.Console.Write(ObfuscatedStringCache.GetString(667338923));
            }
            num++;
            if (num % 8 == 0)
            {
                System.Console.WriteLine();
            }
        }
        if (num % 8 != 0)
        {
            System.Console.WriteLine();
        }
    }

    [System.Diagnostics.Conditional("CIRCQUEUE_DEBUG")]
    internal void DebugDump(int size)
    {
        // A size of 0 prints nothing. A size of -1, or any size above count, dumps all stored
        // bytes read from head with wrap, eight per line, with printable ASCII shown beside each
        // value.
        if (size == 0)
        {
            return;
        }
        if (size == -1 || size > count)
        {
            size = count;
        }
        System.Console.WriteLine(ObfuscatedStringCache.GetString(667338942));
        int num = 0;
        for (int i = 0; i < size; i++)
        {
            int num2 = (head + i) % GetCapacity();
            byte b = _Queue[num2];
            System.Console.Write(string.Format(ObfuscatedStringCache.GetString(667338896), b));
            num++;
            if (b >= 32 && b <= 126)
            {
                System.Console.Write(string.Format(ObfuscatedStringCache.GetString(667338918), (char)b));
            }
            else
            {
                System.Console.Write(ObfuscatedStringCache.GetString(667338923));
            }
            if (num % 8 == 0)
            {
                System.Console.WriteLine();
            }
        }
        if (num % 8 != 0)
        {
            System.Console.WriteLine();
        }
    }
}
