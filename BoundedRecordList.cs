/*
 * Keeps trace records in an array, with lastIndex pointing at the newest one; once the array is
 * full, Add shifts every record one slot left, dropping the oldest. Add and the readers GetAt and
 * GetLast lock on the instance. The class also reads a saved file's version string and
 * mode, and checks version tags made of a fixed prefix plus a number from 1 to 9. IntArrayKey
 * wraps an int array that is compared and hashed by content through ArrayHelper.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;

internal partial class BoundedRecordList
{
    protected TraceData[] Items;
    protected ushort MaxCount;
    private FileVersion mode = FileVersion.Success;
    /// <summary>
    /// -1 means empty, so the count is always lastIndex + 1.
    /// </summary>
    protected int lastIndex = -1;

    public BoundedRecordList()
    {
        MaxCount = 50000;
    }

    public BoundedRecordList(ushort capacity)
    {
        // 0 and anything above 50000 fall back to 50000; for example, 60000 becomes 50000.
        if (capacity == 0 || capacity > 50000)
        {
            capacity = 50000;
        }
        MaxCount = capacity;
    }

    public FileVersion GetMode()
    {
        return mode;
    }

    public void SetMode(FileVersion value)
    {
        mode = value;
    }

    public int GetLastIndex()
    {
        return lastIndex;
    }

    public UInt16 GetCount()
    {
        // The count fits in a ushort because lastIndex stays below the array length.
        return (UInt16)(lastIndex + 1);
    }

    public int GetCapacity()
    {
        return MaxCount;
    }

    public bool IsFull()
    {
        // Fullness is measured against Items.Length, not MaxCount.
        return (GetLastIndex() >= (Items.Length - 1));
    }

    public void ConfigureCapacity(UInt16 recordSize)
    {
        if (recordSize < 100)
        {
            recordSize = 100;
        }
        // Capacity is 104857600 / (20 + 2 × recordSize), capped at 50000. recordSize 100 gives
        // 476625, capped to 50000; 2000 gives 104857600 / 4020 = 26083; the largest ushort, 65535,
        // gives 799.
        UInt32 capacity = (UInt32)((104857600 / (20 + (2 * recordSize))));
        if (capacity > 50000)
        {
            capacity = 50000;
        }

        MaxCount = (UInt16)capacity;
    }

    public void Clear()
    {
        lastIndex = -1;
        // Items becomes null, so Add returns false until an array is assigned again.
        Items = null;
    }

    public bool Add(TraceData record)
    {
        // Any exception here, including one from a null Items, makes Add return false instead of
        // throwing.
        try
        {
            Monitor.Enter((object)this);
            if (IsFull())
            {
                // Example with Items.Length 4 and lastIndex 3: lastIndex drops to 2, slots 1..3
                // move to 0..2, and slot 3 is cleared. The increment below then stores the new
                // record at 3.
                lastIndex = (Items.Length - 2);
                Array.Copy((Array)Items, 1, (Array)Items, 0, (GetLastIndex() + 1));
                Items[GetLastIndex() + 1] = (TraceData)null;
            }
            lastIndex++;
            Items[GetLastIndex()] = record;
        }
        catch { return false; }
        finally { Monitor.Exit((object)this); }

        return true;
    }

    public TraceData GetAt(UInt16 index)
    {
        try
        {
            Monitor.Enter((object)this);
            // An index past the newest record gives null rather than an exception.
            if (index <= GetLastIndex())
            {
                return Items[(int)index];
            }

            return (TraceData)null;
        }
        finally
        {
            Monitor.Exit((object)this);
        }
    }

    public TraceData GetLast()
    {
        try
        {
            Monitor.Enter((object)this);
            if (GetLastIndex() >= 0)
            {
                return Items[GetLastIndex()];
            }

            return (TraceData)null;
        }
        finally
        {
            Monitor.Exit((object)this);
        }
    }

    public string ReadModeFromFile(string path)
    {
        string text = string.Empty;
        // Files that RfesFile recognises are marked SignatureError without being opened, and the
        // empty string is returned.
        if (RfesFile.IsRfesFile(path))
        {
            mode = FileVersion.SignatureError;
        }
        else
        {
            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                BinaryReader binaryReader = new BinaryReader((Stream)fileStream);
                try
                {
                    // The BinaryReader now owns the stream and closes it on dispose, so the local
                    // is cleared to keep the outer finally from disposing it again. If the
                    // BinaryReader constructor throws, the local is still set and the finally
                    // closes the stream.
                    fileStream = null;
                    text = binaryReader.ReadString();
                    // Versions below 6 stop after the string; from 6 on, the next ushort is cast
                    // to the mode.
                    if (ParseVersion(text) < 6)
                    {
                        mode = FileVersion.SignatureError;
                    }
                    else
                    {
                        mode = (FileVersion)binaryReader.ReadUInt16();
                    }
                }
                finally
                {
                    ((IDisposable)binaryReader)?.Dispose();
                }
            }
            catch
            {
                // Any failure returns an empty string. The mode may be unchanged or already set,
                // depending on where the failure happened.
                text = string.Empty;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Dispose();
                }
            }
        }

        return text;
    }

    public bool IsValidVersionTag(string tag)
    {
        try
        {
            if (string.IsNullOrEmpty(tag))
            {
                return false;
            }

            // The tag must start with the prefix and the rest must parse to 1..9; a non-numeric
            // rest throws inside ParseVersion, and the catch turns that into false.
            if (!tag.StartsWith(ObfuscatedStringCache.GetString(667386939)))
            {
                return false;
            }

            UInt16 num = ParseVersion(tag);
            return ((num > 0) && (num <= 9));
        }
        catch
        {
            return false;
        }
    }

    public static string GetDefaultVersionTag()
    {
        // Builds the prefix followed by 9 formatted with a fixed format string, the highest number
        // IsValidVersionTag accepts.
        return ObfuscatedStringCache.GetString(667386939) + ((UInt16)9).ToString(ObfuscatedStringCache.GetString(667386977));
    }

    internal static UInt16 ParseVersion(string tag)
    {
        // Replace removes every occurrence of the prefix, not only a leading one. Convert.ToUInt16
        // throws on text that is not numeric or falls outside 0..65535.
        return Convert.ToUInt16(tag.Replace(ObfuscatedStringCache.GetString(667386939), string.Empty));
    }
}

internal sealed class IntArrayKey : IntArrayBase
{
    protected readonly int[] values;

    internal IntArrayKey(int[] source)
    {
        // Values pass through ArrayHelper.Copy both on the way in and in GetValues.
        values = ArrayHelper.Copy(source);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int GetLastValue()
    {
        // An empty array makes this throw IndexOutOfRangeException.
        return values[values.Length - 1];
    }

    public int[] GetValues()
    {
        return ArrayHelper.Copy(values);
    }

    public override bool Equals(object obj)
    {
        if ((object)this == obj)
        {
            return true;
        }

        IntArrayKey other = obj as IntArrayKey;
        if (other == null)
        {
            return false;
        }

        // Equality goes through ContentEquals and the hash through ContentHash over the same array,
        // so both must treat identical contents alike.
        return ArrayHelper.ContentEquals(values, other.values);
    }

    public override int GetHashCode()
    {
        return ArrayHelper.ContentHash(values);
    }
}

internal sealed class EmptyMarker
{
    public EmptyMarker()
    {
    }
}
