/*
 * Keeps a history of TraceData sweeps in the inherited klv array, together with a running
 * per-point peak record. It computes median, mean, maximum and minimum sweeps over an index range
 * or over a band given by frqMin and frqMax. It also writes the history as CSV and saves or loads
 * it as a gzip-compressed binary file. AddRecord stores each sweep through kmf and folds every
 * stored sweep into the peak record through UpdatePeak. kma() acts as the last filled index and is
 * negative when the history is empty. Range results take their shape from the newest sweep in the
 * range, and they are null when a sweep fails its dua check against that shape or when anything
 * throws.
 */
using System;
using System.Linq;

internal sealed class SpectrumSeries : SeriesBase
{
    /// <summary>
    /// Running per-point maximum of the added sweeps. It stays null until UpdatePeak first has
    /// data, and ResetStorage clears it.
    /// </summary>
    private TraceData peakRecord;
    /// <summary>
    /// Only sets klx, the slot count that ResetStorage allocates.
    /// </summary>
    public SpectrumSeries()
    {
        klx = 10000;
    }

    public SpectrumSeries(ushort num)
        : base(num)
    {
        ResetStorage();
    }

    /// <summary>
    /// Each sample goes through AddRecord, so the peak record builds up as they are added. A null
    /// array throws at samples.Length, before ResetStorage runs.
    /// </summary>
    public SpectrumSeries(TraceData[] samples)
        : base((ushort)samples.Length)
    {
        ResetStorage();
        foreach (TraceData val in samples)
        {
            AddRecord(val, true);
        }
    }

    public TraceData GetPeakRecord()
    {
        return peakRecord;
    }

    /// <summary>
    /// Matches on timestamp alone: true when any non-null slot has the same heq() as sample,
    /// whatever its points hold.
    /// </summary>
    public bool HasEntryAt(TraceData sample)
    {
        return klv.Any((Units a) => a != null && a.heq() == sample.heq());
    }

    public TraceData GetRecord(ushort index)
    {
        return (TraceData)kmg(index);
    }

    /// <summary>
    /// kmf decides whether the sweep is stored. Only a stored sweep with copyIfEmpty set is folded
    /// into the peak, with skipPoints true so all its points are compared.
    /// </summary>
    public bool AddRecord(TraceData sample, bool copyIfEmpty)
    {
        bool result = kmf(sample);
        if (result && copyIfEmpty)
        {
            UpdatePeak(sample, null, skipPoints: true);
        }

        return result;
    }

    public void UpdatePeak(TraceData s0, SampleQueue s1, bool skipPoints)
    {
        // On first use the peak copies the shape arguments of s0 when skipPoints is set, otherwise
        // those of s1. When neither applies, the peak stays null and the method returns.
        if (peakRecord == null)
        {
            if (skipPoints)
            {
                peakRecord = new TraceData(s0.dta(), s0.dtc(), s0.hep());
            }
            else if (s1 != null)
            {
                peakRecord = new TraceData(s1.dta(), s1.dtc(), s1.hep());
            }
            else
            {
                return;
            }
        }

        var result = peakRecord;
        // Points 0 to s1.gti() - 1 keep the larger of the peak and s1, and the peak then takes
        // s1's timestamp.
        if (s1 != null && s1.gti() > 0)
        {
            for (ushort i = 0; i < s1.gti(); i++)
            {
                var num = s1.dtx(i, null, nativeData: false);
                if (num > result.dtx(i, null, nativeData: false))
                {
                    result.hex(i, num);
                }
            }

            peakRecord.her(s1.heq());
        }

        // Without skipPoints only s1 contributes.
        if (!skipPoints)
        {
            return;
        }

        // With skipPoints, s0 is compared only at the indexes that s1 did not cover, and the peak
        // ends with s0's timestamp. Example: peak [-80, -70], s1 null and s0 [-75, -90] give [-75,
        // -70].
        ushort num2 = 0;
        if (s1 != null && s1.gti() > 0)
        {
            num2 = s1.gti();
        }

        for (ushort j = num2; j < s0.hep(); j++)
        {
            var num = s0.dtx(j, null, nativeData: false);
            if (num > result.dtx(j, null, nativeData: false))
            {
                result.hex(j, num);
            }
        }

        peakRecord.her(s0.heq());
    }

    /// <summary>
    /// Drops sweeps older than the given hours plus one minute by shifting the rest down. Nothing
    /// happens when the first kept index is 0; when no sweep is newer than the cutoff, all go.
    /// </summary>
    public void TrimOlderThan(int hours)
    {
        // The value returned is both the first index kept and the number of sweeps dropped.
        var num = (int)IndexSince(new TimeSpan(hours, 1, 0));
        if (num <= 0 || klv == null)
        {
            return;
        }

        // Example: five sweeps (kma() is 4) with a first kept index of 2 copy slots 2, 3 and 4
        // into 0, 1 and 2, and lower klw by 2.
        for (var i = num; i <= kma(); i++)
        {
            klv[i - num] = klv[i];
        }

        klw -= num;
    }

    /// <summary>
    /// kme runs first. klv is then replaced by a fresh array of klx slots, which drops every stored
    /// sweep; the peak record is cleared as well.
    /// </summary>
    public void ResetStorage()
    {
        kme();
        klv = new TraceData[klx];
        peakRecord = null;
    }

    /// <summary>
    /// Walks every slot of klv, not only the slots up to kma(), so empty slots appear as "null". A
    /// newline is added only once text is non-empty, so empty dud() results at the start add no
    /// line.
    /// </summary>
    public string ToText()
    {
        var text = string.Empty;
        foreach (TraceData item in klv)
        {
            if (!string.IsNullOrEmpty(text))
            {
                text += Environment.NewLine;
            }

            if (item != null)
            {
                text += item.dud();
            }
            else
            {
                text += "null";
            }
        }

        return text;
    }

    /// <summary>
    /// Per-point median of sweeps first to last, inclusive, shaped after sweep last. An index past
    /// kma() gives null instead of being clamped.
    /// </summary>
    public TraceData MedianRange(ushort first, ushort last)
    {
        TraceData result = null;
        // With an empty history kma() is negative, so first > kma() holds for any first and the
        // method returns null.
        if (first > kma() || last > kma() || first > last)
        {
            return null;
        }

        var num = (ushort)(last - first + 1);
        try
        {
            var val = (TraceData)klv[last];
            result = new TraceData(
                val.dta(),
                val.dtc(),
                val.hep());
            // Each sweep is checked with dua against the template only while point 0 is being
            // filled.
            for (ushort num2 = 0; num2 < result.hep(); num2 = (ushort)(num2 + 1))
            {
                var num3 = 0f;
                var array = new float[num];
                for (uint num4 = first; num4 <= last; num4++)
                {
                    var val2 = (TraceData)klv[num4];
                    if (num2 == 0 && !val2.dua(result))
                    {
                        return null;
                    }

                    array[num4 - first] = val2.dtx(num2, null, nativeData: false);
                }

                // For an even count this picks the upper middle value: sorted [-90, -85, -80, -70]
                // with num 4 takes index 2, which is -80.
                Array.Sort(array);
                num3 = array[num / 2];
                result.hex(num2, num3);
            }
        }
        catch
        {
            result = null;
        }

        return result;
    }

    /// <summary>
    /// Returns the index of the first sweep newer than now minus inter, the sweep count when none
    /// qualify, and 0 when the history is empty.
    /// </summary>
    public uint IndexSince(TimeSpan inter)
    {
        if (kma() < 0)
        {
            return 0u;
        }

        uint result = (uint)(kma() + 1);
        var dateTime = DateTime.Now - inter;
        for (var i = 0; i <= kma(); i++)
        {
            // A sweep exactly at the cutoff counts as old. The first later sweep in index order
            // ends the scan, and because the cutoff uses DateTime.Now it is in local time.
            if (!(dateTime < klv[i].heq()))
            {
                continue;
            }

            result = (uint)i;
            break;
        }

        return result;
    }


    /// <summary>
    /// Unlike MedianRange, a last value past kma() is clamped to the newest sweep instead of being
    /// rejected.
    /// </summary>
    public TraceData AverageRange(uint first, uint last)
    {
        TraceData result = null;
        if (kma() < 0 || first > kma() || first > last)
        {
            return null;
        }

        if (last > kma())
        {
            last = (uint)kma();
        }

        try
        {
            var val = (TraceData)klv[last];
            result = new TraceData(
                val.dta(),
                val.dtc(),
                val.hep());
            for (ushort num = 0; num < result.hep(); num = (ushort)(num + 1))
            {
                var num2 = 0f;
                for (var num3 = first; num3 <= last; num3++)
                {
                    var val2 = (TraceData)klv[num3];
                    if (num == 0 && !val2.dua(result))
                    {
                        return null;
                    }

                    num2 += val2.dtx(num, null, false);
                }

                // Mean per point. Example: values -80, -70 and -60 for first 2 and last 4 sum to
                // -210, which divided by 3 gives -70.
                num2 /= last - first + 1;
                result.hex(num, num2);
            }
        }
        catch
        {
            result = null;
        }

        return result;
    }

    /// <summary>
    /// Averages only the points between the indexes that dts gives for frqMin and frqMax. Points
    /// outside that span keep whatever the fresh TraceData holds.
    /// </summary>
    public TraceData AverageBand(uint first, uint last, double frqMin, double frqMax)
    {
        TraceData result = null;
        if (kma() < 0 || first > kma() || first > last || frqMin > frqMax)
        {
            return null;
        }

        if (last > kma())
        {
            last = (uint)kma();
        }

        try
        {
            var val = (TraceData)klv[last];
            result = new TraceData(
                val.dta(),
                val.dtc(),
                val.hep());
            // A bound at or below dta(), or at or above dta() + dtz(), of the template is set to
            // 0.0, which selects index 0 or hep() below. A 0.0 passed in by the caller has the
            // same effect.
            if (frqMin <= result.dta())
            {
                frqMin = 0.0;
            }

            if (frqMax >= result.dta() + result.dtz())
            {
                frqMax = 0.0;
            }

            var num = frqMin == 0.0
                ? (ushort)0
                : result.dts(frqMin);
            var num2 = frqMax == 0.0
                ? result.hep()
                : result.dts(frqMax);
            // The upper index is exclusive, and the dua check runs at the first band point instead
            // of point 0.
            for (var num3 = num; num3 < num2; num3 = (ushort)(num3 + 1))
            {
                var num4 = 0f;
                for (var num5 = first; num5 <= last; num5++)
                {
                    var val2 = (TraceData)klv[num5];
                    if (num3 == num && !val2.dua(result))
                    {
                        return null;
                    }

                    num4 += val2.dtx(num3, null, false);
                }

                num4 /= last - first + 1;
                result.hex(num3, num4);
            }
        }
        catch
        {
            result = null;
        }

        return result;
    }

    /// <summary>
    /// Per-point maximum with a floor of -140. Example: if the values at a point are -150 and -145,
    /// the result there is -140.
    /// </summary>
    public TraceData MaxRange(uint first, uint last)
    {
        TraceData result = null;
        if (kma() < 0 || first > kma() || first > last)
        {
            return null;
        }

        if (last > kma())
        {
            last = (uint)kma();
        }

        try
        {
            var val = (TraceData)klv[last];
            result = new TraceData(
                val.dta(),
                val.dtc(),
                val.hep());
            for (ushort num = 0; num < result.hep(); num = (ushort)(num + 1))
            {
                var num2 = -140f;
                for (var num3 = first; num3 <= last; num3++)
                {
                    var val2 = (TraceData)klv[num3];
                    if (num == 0 && !val2.dua(result))
                    {
                        return null;
                    }

                    var num4 = val2.dtx(num, null, false);
                    if (num2 < num4)
                    {
                        num2 = num4;
                    }
                }

                result.hex(num, num2);
            }
        }
        catch
        {
            result = null;
        }

        return result;
    }

    /// <summary>
    /// Band form of MaxRange, with the same -140 floor and the same bound handling as AverageBand.
    /// </summary>
    public TraceData MaxBand(uint first, uint last, double frqMin, double frqMax)
    {
        TraceData result = null;
        if (kma() < 0 || first > kma() || first > last || frqMin > frqMax)
        {
            return null;
        }

        if (last > kma())
        {
            last = (uint)kma();
        }
        try
        {
            var val = (TraceData)klv[last];
            result = new TraceData(
                val.dta(),
                val.dtc(),
                val.hep());
            if (frqMin <= result.dta())
            {
                frqMin = 0.0;
            }

            if (frqMax >= result.dta() + result.dtz())
            {
                frqMax = 0.0;
            }

            var num = frqMin == 0.0
                ? (ushort)0
                : result.dts(frqMin);
            var num2 = frqMax == 0.0
                ? result.hep()
                : result.dts(frqMax);
            for (var i = num; i < num2; i++)
            {
                var num3 = -140f;
                for (var j = first; j <= last; j++)
                {
                    var val2 = (TraceData)klv[j];
                    if (i == num && !val2.dua(result))
                    {
                        return null;
                    }

                    var num4 = val2.dtx(i, null, false);
                    if (num3 < num4)
                    {
                        num3 = num4;
                    }
                }

                result.hex(i, num3);
            }
        }
        catch
        {
            result = null;
        }

        return result;
    }

    /// <summary>
    /// Per-point minimum over the band with a ceiling of 50. Example: values 60 and 55 give 50,
    /// while values 60 and -70 give -70.
    /// </summary>
    public TraceData MinBand(uint first, uint last, double frqMin, double frqMax)
    {
        TraceData result = null;
        if (kma() < 0 || first > kma() || first > last || frqMin > frqMax)
        {
            return null;
        }

        if (last > kma())
        {
            last = (uint)kma();
        }

        try
        {
            var val = (TraceData)klv[last];
            result = new TraceData(
                val.dta(),
                val.dtc(),
                val.hep());
            if (frqMin <= result.dta())
            {
                frqMin = 0.0;
            }

            if (frqMax >= result.dta() + result.dtz())
            {
                frqMax = 0.0;
            }

            var num = frqMin == 0.0
                ? (ushort)0
                : result.dts(frqMin);
            var num2 = frqMax == 0.0
                ? result.hep()
                : result.dts(frqMax);
            for (var i = num; i < num2; i++)
            {
                var num3 = 50f;
                for (var j = first; j <= last; j++)
                {
                    var val2 = (TraceData)klv[j];
                    if (i == num && !val2.dua(result))
                    {
                        return null;
                    }

                    var num4 = val2.dtx(i, null, false);
                    if (num3 > num4)
                    {
                        num3 = num4;
                    }
                }

                result.hex(i, num3);
            }
        }
        catch
        {
            result = null;
        }

        return result;
    }

    /// <summary>
    /// Computes the same band minimum, with the 50 ceiling, as MinBand.
    /// </summary>
    public TraceData MinBandWindow(uint first, uint last, double frqMin, double frqMax)
    {
        TraceData result = null;
        if (kma() < 0 || first > kma() || first > last || frqMin > frqMax)
        {
            return null;
        }

        if (last > kma())
        {
            last = (uint)kma();
        }

        try
        {
            var val = (TraceData)klv[last];
            result = new TraceData(
                val.dta(),
                val.dtc(),
                val.hep());
            if (frqMin <= result.dta())
            {
                frqMin = 0.0;
            }

            if (frqMax >= result.dta() + result.dtz())
            {
                frqMax = 0.0;
            }

            var num = frqMin == 0.0
                ? (ushort)0
                : result.dts(frqMin);
            var num2 = frqMax == 0.0
                ? result.hep()
                : result.dts(frqMax);
            for (var i = num; i < num2; i++)
            {
                var num3 = 50f;
                for (var j = first; j <= last; j++)
                {
                    var val2 = (TraceData)klv[j];
                    if (i == num && !val2.dua(result))
                    {
                        return null;
                    }

                    var num4 = val2.dtx(i, null, false);
                    if (num3 > num4)
                    {
                        num3 = num4;
                    }
                }

                result.hex(i, num3);
            }
        }
        catch
        {
            result = null;
        }

        return result;
    }

    /// <summary>
    /// Writes a text header taken from sweep 0, then a column row, then one line per sweep. Returns
    /// false when the history is empty or when anything throws, including file errors.
    /// </summary>
    public bool ExportCsv(string path, char separator, FrameAssembler filter)
    {
        try
        {
            if (kma() < 0)
            {
                return false;
            }

            var val = (TraceData)klv[0];

            using var streamWriter = new System.IO.StreamWriter(path);
            // Header values come from sweep 0: dtc() is written multiplied by 1000, Size is kma()
            // + 1, and the lines are split with a literal CRLF.
            streamWriter.WriteLine("ASCII Samples Version 1.6.1" + kmj());
            streamWriter.WriteLine(
                "Date " + val.dta() + "\r\nTime " + val.dtc() * 1000.0 + "\r\nSize " + (kma() + 1) +
                "\r\nChan " +
                val.hep());

            var text = "Index" + separator + "Day" + separator + "Hour" + separator + "Minute";
            for (ushort num = 0; num < val.hep(); num = (ushort)(num + 1))
            {
                // Each column heading is dta() + i * dtc() with ten decimals. Example: 100 and 0.5
                // give 100.5000000000 for i = 1.
                var num2 = val.dta() + num * val.dtc();
                text = text + separator + num2.ToString("F10");
            }

            streamWriter.WriteLine(text);
            for (var i = 0; i <= kma(); i++)
            {
                var val2 = (TraceData)klv[i];
                streamWriter.Write(i + "" + separator);
                streamWriter.Write(
                    val2.heq().ToShortDateString() + separator +
                    val2.heq().ToString("HH") + separator + val2.heq().ToString("mm") + separator);
                // The dua check runs after the index and time columns are written. A sweep that
                // does not match sweep 0 therefore ends the file with only those columns on its
                // line.
                if (!val2.dua(val))
                {
                    break;
                }

                for (ushort num3 = 0; num3 < val.hep(); num3 = (ushort)(num3 + 1))
                {
                    // With a filter the value is read with nativeData true; without one it is read
                    // unfiltered.
                    streamWriter.Write(val2.dtx(num3, filter, filter != null));
                    if (num3 != val.hep() - 1)
                    {
                        streamWriter.Write(separator);
                    }
                }

                streamWriter.Write(Environment.NewLine);
            }
        }
        catch
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Does not catch exceptions; it returns false only when the history is empty.
    /// </summary>
    public bool SaveBinary(string path, string primaryText, string secondaryText, FrameAssembler filter, string firstValue, string secondValue)
    {
        var result = false;
        if (kma() < 0)
        {
            return result;
        }

        var val = (TraceData)klv[0];
        var num = 0;
        System.IO.FileStream fileStream = null;
        try
        {
            fileStream = new System.IO.FileStream(path, System.IO.FileMode.Create);
            using (var binaryWriter = new System.IO.BinaryWriter(fileStream))
            {
                // Header order: kmj() string, format, dta() and dtc() of sweep 0, kmb() as a first
                // count, point count, the four text fields, and then the compressed block.
                binaryWriter.Write(kmj());
                binaryWriter.Write((ushort)(val.dtm() ? SeriesBase.FileFormat.Extended : SeriesBase.FileFormat.Standard));
                binaryWriter.Write(val.dta());
                binaryWriter.Write(val.dtc());
                binaryWriter.Write((uint)kmb());
                binaryWriter.Write(val.hep());
                binaryWriter.Write(secondaryText);
                binaryWriter.Write(primaryText);
                binaryWriter.Write(firstValue);
                binaryWriter.Write(secondValue);
                using (var memoryStream = new System.IO.MemoryStream())
                using (var gZipStream = new System.IO.Compression.GZipStream(memoryStream,
                           System.IO.Compression.CompressionMode.Compress, true))
                {
                    var num2 = 0;
                    // Each record holds the timestamp, dte() and dtg() as ASCII strings, each
                    // after an int length, followed by hep() doubles; num2 adds up their
                    // uncompressed size. Example: a 27-character timestamp, two empty strings and
                    // 2 points give 31 + 4 + 4 + 16 = 55 bytes.
                    using (var binaryWriter2 = new System.IO.BinaryWriter(gZipStream))
                    {
                        for (var i = 0; i <= kma(); i++)
                        {
                            var val2 = (TraceData)klv[i];
                            // Stops at the first sweep that fails dua against sweep 0, so num can
                            // end up below kmb().
                            if (!val2.dua(val))
                            {
                                break;
                            }

                            var text = val2.heq().ToString("dd.MM.yyyy HH:mm:ss.fffffff");
                            binaryWriter2.Write(text.Length);
                            var bytes = System.Text.Encoding.ASCII.GetBytes(text);
                            binaryWriter2.Write(bytes, 0, bytes.Length);
                            num2 += bytes.Length + 4;
                            text = val2.dte();
                            binaryWriter2.Write(text.Length);
                            bytes = System.Text.Encoding.ASCII.GetBytes(text);
                            binaryWriter2.Write(bytes, 0, bytes.Length);
                            num2 += bytes.Length + 4;
                            text = val2.dtg();
                            binaryWriter2.Write(text.Length);
                            bytes = System.Text.Encoding.ASCII.GetBytes(text);
                            binaryWriter2.Write(bytes, 0, bytes.Length);
                            num2 += bytes.Length + 4;
                            num++;
                            for (ushort num3 = 0; num3 < val.hep(); num3 = (ushort)(num3 + 1))
                            {
                                binaryWriter2.Write((double)val2.dtx(num3, filter, filter != null));
                            }

                            num2 += 8 * val.hep();
                        }
                    }

                    // memoryStream is read only after binaryWriter2's using block has closed the
                    // gzip stream, which flushes the last compressed data into it.
                    memoryStream.Position = 0L;
                    var array = new byte[memoryStream.Length];
                    memoryStream.Read(array, 0, array.Length);
                    // LoadBinary reads these two ints as the uncompressed size and the compressed
                    // length, in that order, before the block.
                    binaryWriter.Write(num2);
                    binaryWriter.Write(array.Length);
                    binaryWriter.Write(array, 0, array.Length);
                }

                // Rewrites the start of the header with the real record count. kmj() gives the
                // same string as before, and the int count fills the same four bytes as the uint
                // from kmb(), so nothing after it shifts.
                fileStream.Seek(0L, System.IO.SeekOrigin.Begin);
                binaryWriter.Write(kmj());
                binaryWriter.Write((ushort)(val.dtm() ? SeriesBase.FileFormat.Extended : SeriesBase.FileFormat.Standard));
                binaryWriter.Write(val.dta());
                binaryWriter.Write(val.dtc());
                binaryWriter.Write(num);
                result = true;
            }
        }
        finally
        {
            fileStream?.Dispose();
        }

        return result;
    }

    /// <summary>
    /// Reads the fields in the order SaveBinary writes them, and older versions from kmk lack some
    /// of them. Returns false for a bad version, an "IACT" file below version 5, bad block sizes,
    /// or a record count the data cannot hold; read and parse errors throw.
    /// </summary>
    public bool LoadBinary(string path, out string primaryText, out string secondaryText, out string firstValue, out string secondValue)
    {
        primaryText = "";
        secondaryText = "";
        firstValue = "-1";
        secondValue = "-1";
        System.IO.FileStream fileStream = null;
        try
        {
            fileStream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            using var binaryReader = new System.IO.BinaryReader(fileStream);
            // The using reader now owns the stream. Clearing the local stops the finally block
            // from disposing it again, while a failure before this point still gets the stream
            // closed there.
            fileStream = null;
            var text = binaryReader.ReadString();
            if (!kmi(text))
            {
                return false;
            }

            // Versions below 6 have no format field and load as Standard.
            var num = kmk(text);
            if (num < 6)
            {
                klz(SeriesBase.FileFormat.Standard);
            }
            else
            {
                klz((SeriesBase.FileFormat)binaryReader.ReadUInt16());
            }

            var num2 = binaryReader.ReadDouble();
            var num3 = binaryReader.ReadDouble();
            var num4 = 0u;
            // Version 1 stores the record count as a ushort; later versions store it as a uint.
            if (num == 1)
            {
                num4 = binaryReader.ReadUInt16();
            }
            else
            {
                num4 = binaryReader.ReadUInt32();
            }

            var num5 = binaryReader.ReadUInt16();
            if (num != 1)
            {
                // Read with secondary first, the order SaveBinary writes them in; the ";" prefix
                // is added here on load.
                secondaryText = ";" + binaryReader.ReadString();
                primaryText = ";" + binaryReader.ReadString();
                // Versions 2 and 3 drop the added ";" and the first 10 stored characters, so
                // ";ABCDEFGHIJrest" becomes "rest". Stored text shorter than 10 characters makes
                // Substring throw.
                if (num == 2 || num == 3)
                {
                    var startIndex = primaryText.IndexOf(';');
                    primaryText = primaryText.Substring(startIndex + 1 + 10);
                    startIndex = secondaryText.IndexOf(';');
                    secondaryText = secondaryText.Substring(startIndex + 1 + 10);
                }
            }

            if (num < 5 && secondaryText.Contains("IACT"))
            {
                return false;
            }

            // The comma-to-semicolon rewrite applies only to versions 6 and 7.
            var flag = primaryText.Contains(";");
            if ((num == 6 || num == 7) && primaryText.Contains(","))
            {
                flag = true;
                primaryText = primaryText.Replace(",", ";");
            }

            // From here on flag is true whatever the checks above found, so the code guarded by
            // flag || num >= 8 always runs.
            flag = true;

            if (flag || num >= 8)
            {
                // Versions below 7 carry no value strings, so both outputs stay "-1".
                if (num < 7)
                {
                    firstValue = "-1";
                    secondValue = "-1";
                }
                else
                {
                    firstValue = binaryReader.ReadString();
                    secondValue = binaryReader.ReadString();
                }
            }

            using var memoryStream = new System.IO.MemoryStream();
            var num6 = 0;
            var binaryReader2 = binaryReader;
            byte[] array = null;
            // Versions 1 and 2 read records straight from the file. Later versions first read the
            // uncompressed size and the compressed length, and check them against the bytes left
            // in the file before decompressing.
            if (num != 1 && num != 2)
            {
                num6 = binaryReader.ReadInt32();
                var num7 = binaryReader.ReadInt32();
                var baseStream = binaryReader.BaseStream;
                if (num6 < 0 || num7 < 0 || num7 > baseStream.Length - baseStream.Position)
                {
                    return false;
                }

                array = new byte[81920];
                using var memoryStream2 = new System.IO.MemoryStream();
                var buffer = binaryReader.ReadBytes(num7);
                memoryStream2.Write(buffer, 0, num7);
                memoryStream2.Position = 0L;
                using (var gZipStream = new System.IO.Compression.GZipStream(memoryStream2,
                           System.IO.Compression.CompressionMode.Decompress))
                {
                    // Decompresses at most num6 bytes in 81920-byte chunks and stops early if the
                    // gzip data ends, so a short block is caught by the record-count check below.
                    var remaining = num6;
                    while (remaining > 0)
                    {
                        var read = gZipStream.Read(array, 0, Math.Min(array.Length, remaining));
                        if (read <= 0)
                        {
                            break;
                        }

                        memoryStream.Write(array, 0, read);
                        remaining -= read;
                    }
                }

                memoryStream.Position = 0L;
                binaryReader2 = new System.IO.BinaryReader(memoryStream);
            }

            var available = binaryReader2.BaseStream.Length - binaryReader2.BaseStream.Position;
            // Each record needs at least 8 bytes per point, plus a 4-byte timestamp length after
            // version 1; Max keeps the divisor above zero when there are no points. Example: 100
            // points after version 1 need 804 bytes per record, so 8040 bytes left allow at most
            // 10 records.
            var minRecordSize = Math.Max(1L, (num == 1 ? 0L : 4L) + 8L * num5);
            if (num4 > available / minRecordSize)
            {
                return false;
            }

            // The series is cleared only after the size checks, so a rejected file leaves it as
            // it was.
            ResetStorage();
            // Replaces the klx-slot array with one of exactly num4 slots.
            klv = new TraceData[num4];

            for (uint num8 = 0u; num8 < num4; num8++)
            {
                var num9 = num5;
                if (kly() == SeriesBase.FileFormat.None && (num == 1 || num == 2 || num == 3))
                {
                    num5 = (ushort)(num5 + 1);
                }

                var val = new TraceData((float)num2, (float)num3, num5);
                if (num == 1)
                {
                    // Version 1 files have no timestamps, so every record gets the same fixed one.
                    val.her(new DateTime(2000, 1, 1));
                }
                else
                {
                    // Version 2 reads the timestamp as a BinaryReader length-prefixed string after
                    // the int; later versions read that many ASCII bytes.
                    var num10 = binaryReader2.ReadInt32();
                    var text2 = string.Empty;
                    if (num == 1 || num == 2)
                    {
                        text2 = binaryReader2.ReadString();
                    }
                    else
                    {
                        var bytes = binaryReader2.ReadBytes(num10);
                        text2 = System.Text.Encoding.ASCII.GetString(bytes);
                    }

                    // The stamp is set only when the decoded text has the stored length and is not
                    // empty. The exact format matches SaveBinary, and DateTime.Parse is the
                    // fallback, which throws on text it cannot read.
                    if (text2.Length == num10 && num10 > 0)
                    {
                        if (!DateTime.TryParseExact(text2, "dd.MM.yyyy HH:mm:ss.fffffff",
                                System.Globalization.CultureInfo.CurrentCulture,
                                System.Globalization.DateTimeStyles.None, out var stamp))
                        {
                            stamp = DateTime.Parse(text2);
                        }

                        val.her(stamp);
                    }
                }

                if (flag || num >= 8)
                {
                    if (num < 7)
                    {
                        val.dtf("");
                        val.dth("");
                    }
                    else
                    {
                        // Version 7 and later store two int-length ASCII strings, matching dte()
                        // and dtg() in SaveBinary, and these are set through dtf and dth.
                        var num11 = binaryReader2.ReadInt32();
                        var text3 = string.Empty;
                        var bytes = binaryReader2.ReadBytes(num11);
                        text3 = System.Text.Encoding.ASCII.GetString(bytes);
                        val.dtf(text3);
                        var num12 = binaryReader2.ReadInt32();
                        var text4 = string.Empty;
                        var bytes2 = binaryReader2.ReadBytes(num12);
                        text4 = System.Text.Encoding.ASCII.GetString(bytes2);
                        val.dth(text4);
                    }
                }

                var num13 = 0f;
                // Reads num9 doubles and stores them as floats in the points.
                for (ushort num14 = 0; num14 < num9; num14 = (ushort)(num14 + 1))
                {
                    num13 = (float)binaryReader2.ReadDouble();
                    val.hex(num14, num13);
                }

                if (kly() == SeriesBase.FileFormat.None && (num == 1 || num == 2 || num == 3))
                {
                    val.hex((ushort)(num5 - 1), num13);
                }

                // Each record goes through AddRecord, so the peak record is rebuilt from the
                // loaded sweeps.
                AddRecord(val, true);
            }

            // Only the memory reader is disposed here; the using declaration closes the file
            // reader.
            if (binaryReader2 != binaryReader)
            {
                binaryReader2.Dispose();
            }
        }
        finally
        {
            fileStream?.Dispose();
        }

        return true;
    }

    /// <summary>
    /// num becomes the largest value, never below -240, and num2 the smallest, never above 150; an
    /// empty history returns these starting values. Example: values from -100 to -20 give num -20
    /// and num2 -100.
    /// </summary>
    public void GetValueRange(out double num, out double num2, FrameAssembler analyseFilter)
    {
        num = -240.0;
        num2 = 150.0;
        if (kma() < 0)
        {
            return;
        }

        for (uint num3 = 0u; num3 <= kma(); num3++)
        {
            // Every sweep is read for klv[0].hep() points.
            for (ushort num4 = 0; num4 < klv[0].hep(); num4 = (ushort)(num4 + 1))
            {
                var num5 = ((TraceData)klv[num3]).dtx(num4, analyseFilter, analyseFilter != null);
                if (num < num5)
                {
                    num = num5;
                }

                if (num2 > num5)
                {
                    num2 = num5;
                }
            }
        }
    }

    /// <summary>
    /// If kmf accepts sample, the series then holds only sample, and the peak record is rebuilt
    /// from it alone.
    /// </summary>
    public void ReplaceWith(TraceData sample)
    {
        ResetStorage();
        AddRecord(sample, true);
    }
}
