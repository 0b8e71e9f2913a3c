/*
 * Holds one sweep as short samples in hundredths of a dB at evenly spaced positions from StartX by
 * StepX, with optional coordinates and a quality tag stored as integers that carry sentinel
 * values. Samples come from float levels or from raw device frames, which TryReadFrame checks for
 * size and ProcessFrame converts in parallel, calling overridable hooks along the way. Peak
 * search, comparison, interpolation, power sums and text, CSV and XML output all build on
 * GetPosition and GetLevelCorrected. Samples can also be loaded lazily through a weakly held
 * TraceSet that decompresses them on demand.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

internal class SignalProfile : TraceData
{
    /// <summary>
    /// The constructors round the start to 3 decimals and the spacing to 6; GetPosition derives
    /// every step's position from these two.
    /// </summary>
    protected double StartX;
    protected double StepX;
    /// <summary>
    /// Held weakly so the profile does not keep its TraceSet alive; once the owner is collected,
    /// on-demand loading fails.
    /// </summary>
    private WeakReference<TraceSet> ownerReference;
    protected bool CrcValid = true;
    protected bool Complete = true;
    /// <summary>
    /// int.MinValue in either coordinate means no location; otherwise each holds degrees times one
    /// million.
    /// </summary>
    protected int LatitudeMicro = int.MinValue;
    protected int LongitudeMicro = int.MinValue;
    /// <summary>
    /// 255 means no quality tag; stored tags range from 0 to 254.
    /// </summary>
    protected byte Quality = 255;

    public SignalProfile()
    {
    }

    /// <summary>
    /// Example: a start of 1234.56789 becomes 1234568, then 1234.568. The int casts keep the start
    /// within about ±2,147,483 and the step within about ±2,147.
    /// </summary>
    public SignalProfile(double start, double step, ushort count)
    {
        SetTimestamp(DateTime.Now);
        length = count;
        StartX = (int)Math.Round(start * 1000d) / 1000d;
        StepX = (int)Math.Round(step * 1e+06) / 1e+06;
        SetSamples(new short[length]);
        // Every step starts at short.MinValue, which reads back as -327.68 until a frame or
        // SetSample fills it.
        for (int index = 0; index < length; index++)
        {
            GetSamples()[index] = short.MinValue;
        }
    }

    /// <summary>
    /// Levels are scaled by 100 and rounded, so -73.456 becomes -7346; they must stay within about
    /// ±327.67 to fit a short. Start and step are rounded with Math.Round, which rounds halves to
    /// even.
    /// </summary>
    public SignalProfile(double start, double step, ref float[] levels, DateTime timestamp)
    {
        SetTimestamp(timestamp);
        length = (ushort)levels.Length;
        SetSamples(new short[length]);
        for (int index = 0; index < length; index++)
        {
            GetSamples()[index] = (short)Math.Round(levels[index] * 100f);
        }
        StartX = Math.Round(start, 3);
        StepX = Math.Round(step, 6);
    }

    public double GetStart()
    {
        return StartX;
    }

    /// <summary>
    /// With zero steps the index wraps to 65535, which GetPosition treats as out of range, so the
    /// end reads 0.
    /// </summary>
    public double GetEnd()
    {
        return GetPosition((ushort)(length - 1));
    }

    public double GetStep()
    {
        return StepX;
    }

    public void SetStep(double value)
    {
        StepX = value;
    }

    public bool GetCrcValid()
    {
        return CrcValid;
    }

    public void SetCrcValid(bool value)
    {
        CrcValid = value;
    }

    public bool GetComplete()
    {
        return Complete;
    }

    public void SetComplete(bool value)
    {
        Complete = value;
    }

    public bool IsStandardLength()
    {
        return length == 13 || length == 28 || length == 59;
    }

    public bool HasCoordinates()
    {
        return LatitudeMicro != int.MinValue && LongitudeMicro != int.MinValue;
    }

    public bool HasQuality()
    {
        return Quality != 255;
    }

    /// <summary>
    /// Converts back from micro-degrees, so 48123456 gives 48.123456; with no location both outputs
    /// are zero and the result is false.
    /// </summary>
    public bool TryGetCoordinates(out decimal latitude, out decimal longitude)
    {
        try
        {
            if (HasCoordinates())
            {
                latitude = LatitudeMicro / 1000000m;
                longitude = LongitudeMicro / 1000000m;
                return true;
            }
        }
        catch
        {
        }
        latitude = default(decimal);
        longitude = default(decimal);
        return false;
    }

    /// <summary>
    /// Out-of-range values are clamped, not rejected, so latitude 95 is stored as 90. Values are
    /// then scaled by a million and rounded half away from zero, so 12.3456785 becomes 12345679.
    /// Any failure clears the location.
    /// </summary>
    public void SetCoordinates(decimal latitude, decimal longitude)
    {
        try
        {
            if (latitude == decimal.Zero)
            {
                latitude = default(decimal);
            }
            if (latitude < -90m)
            {
                latitude = -90m;
            }
            if (latitude > 90m)
            {
                latitude = 90m;
            }
            if (longitude < -180m)
            {
                longitude = -180m;
            }
            if (longitude > 180m)
            {
                longitude = 180m;
            }
            decimal latitudeMicro = decimal.Round(latitude * 1000000m, 0, MidpointRounding.AwayFromZero);
            decimal longitudeMicro = decimal.Round(longitude * 1000000m, 0, MidpointRounding.AwayFromZero);
            LatitudeMicro = (int)latitudeMicro;
            LongitudeMicro = (int)longitudeMicro;
        }
        catch
        {
            ClearCoordinates();
        }
    }

    public void ClearCoordinates()
    {
        LatitudeMicro = int.MinValue;
        LongitudeMicro = int.MinValue;
    }

    /// <summary>
    /// An unset tag also returns 0, so only HasQuality tells an unset tag from a stored 0.
    /// </summary>
    public byte GetQuality()
    {
        if (Quality != 255)
        {
            return Quality;
        }
        return 0;
    }

    public void SetQuality(byte value)
    {
        try
        {
            if (value <= 254)
            {
                Quality = value;
            }
            else
            {
                Quality = 255;
            }
        }
        catch
        {
            Quality = 255;
        }
    }

    public void ClearQuality()
    {
        Quality = 255;
    }

    /// <summary>
    /// When coordinates are unset, this returns the same placeholder text that ParseQuality treats
    /// as clearing the tag.
    /// </summary>
    public string CoordinatesText()
    {
        try
        {
            if (!HasCoordinates())
            {
                return ObfuscatedStringCache.GetString(667413025);
            }
            return FormatMicro(LatitudeMicro) + ObfuscatedStringCache.GetString(667406277) + FormatMicro(LongitudeMicro);
        }
        catch
        {
            return ObfuscatedStringCache.GetString(667413025);
        }
    }

    /// <summary>
    /// Text that is not a comma-separated pair clears any stored location rather than keeping the
    /// old one; a parsed pair goes through SetCoordinates and is clamped.
    /// </summary>
    public void ParseCoordinates(string text)
    {
        try
        {
            decimal latitude;
            decimal longitude;
            if (TryParseCoordinatePair(text, out latitude, out longitude))
            {
                SetCoordinates(latitude, longitude);
            }
            else
            {
                ClearCoordinates();
            }
        }
        catch
        {
            ClearCoordinates();
        }
    }

    public string QualityText()
    {
        try
        {
            if (!HasQuality())
            {
                return ObfuscatedStringCache.GetString(667391009);
            }
            return Quality.ToString(CultureInfo.InvariantCulture);
        }
        catch
        {
            return ObfuscatedStringCache.GetString(667391009);
        }
    }

    /// <summary>
    /// Each of these clears the tag: blank text, the unset placeholder from CoordinatesText, the
    /// one from QualityText (compared case-insensitively), a non-integer, or a number outside 0 to
    /// 254. So "255" clears it too.
    /// </summary>
    public void ParseQuality(string text)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                ClearQuality();
                return;
            }
            string trimmed = text.Trim();
            if (trimmed == ObfuscatedStringCache.GetString(667413025) || trimmed.Equals(ObfuscatedStringCache.GetString(667391009), StringComparison.OrdinalIgnoreCase))
            {
                ClearQuality();
                return;
            }
            int parsed;
            if (int.TryParse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) && parsed >= 0 && parsed <= 254)
            {
                Quality = (byte)parsed;
            }
            else
            {
                ClearQuality();
            }
        }
        catch
        {
            ClearQuality();
        }
    }

    /// <summary>
    /// Requires a stored location that lies inside the latitude and longitude bounds and is not
    /// exactly 0,0; a point with only one zero coordinate passes.
    /// </summary>
    public bool IsValid()
    {
        return HasCoordinates() && AreCoordinatesInRange();
    }

    private bool AreCoordinatesInRange()
    {
        if (LatitudeMicro != 0 || LongitudeMicro != 0)
        {
            if (LatitudeMicro >= -90000000 && LatitudeMicro <= 90000000 && LongitudeMicro >= -180000000)
            {
                return LongitudeMicro <= 180000000;
            }
        }
        return false;
    }

    public string ToDisplayString()
    {
        try
        {
            string coordinates = CoordinatesText();
            string quality = QualityText();
            return coordinates + ObfuscatedStringCache.GetString(667408873) + quality + ObfuscatedStringCache.GetString(667403166);
        }
        catch
        {
            return ObfuscatedStringCache.GetString(667391019);
        }
    }

    /// <summary>
    /// Converts micro-degrees back to degrees and formats them with invariant culture, so the
    /// decimal mark does not follow the user's locale.
    /// </summary>
    private static string FormatMicro(int micro)
    {
        try
        {
            decimal value = micro / 1000000m;
            return value.ToString(ObfuscatedStringCache.GetString(667391033), CultureInfo.InvariantCulture);
        }
        catch
        {
            return ObfuscatedStringCache.GetString(667404299);
        }
    }

    /// <summary>
    /// Accepts exactly one comma, so "48.1, 11.5" parses while "48,1,11,5" fails. Each half may
    /// carry a sign, a decimal point and an exponent, and is read in invariant culture.
    /// </summary>
    private static bool TryParseCoordinatePair(string text, out decimal latitude, out decimal longitude)
    {
        latitude = default(decimal);
        longitude = default(decimal);
        try
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            string[] parts = text.Split(new char[] { ',' });
            if (parts.Length != 2)
            {
                return false;
            }
            decimal parsedLatitude;
            decimal parsedLongitude;
            bool latitudeParsed = decimal.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out parsedLatitude);
            bool longitudeParsed = decimal.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out parsedLongitude);
            if (!(latitudeParsed & longitudeParsed))
            {
                return false;
            }
            latitude = parsedLatitude;
            longitude = parsedLongitude;
            return true;
        }
        catch
        {
            latitude = default(decimal);
            longitude = default(decimal);
            return false;
        }
    }

    /// <summary>
    /// The correction depends on the step's position, so an index at or past length passes position
    /// 0.
    /// </summary>
    protected short ScaleSample(ushort index, short value, TraceData.InputAttenuation attenuation)
    {
        return TraceData.ApplyCorrection(GetPosition(index), value, attenuation);
    }

    /// <summary>
    /// Checks that the frame and tail byte counts add up to the step count before parsing. A
    /// mismatch returns false without touching samples; an exception returns false with its full
    /// text appended to message.
    /// </summary>
    public bool TryReadFrame(ReadOnlyMemory<byte> frame, ReadOnlyMemory<byte>? tail, float offsetDb, out string message, bool strict, bool captureRaw, TraceData.InputAttenuation attenuation)
    {
        bool result = true;
        GetEnd();
        message = string.Empty;
        // The offset is stored before the size check, so it changes even when the frame is
        // rejected.
        SetOffset(offsetDb);
        try
        {
            int frameLength = frame.Length;
            int tailLength = tail.HasValue ? tail.Value.Length : 0;
            int total = frameLength + tailLength;
            // A 13-step profile accepts a 26-byte frame, which is read as 13 byte pairs.
            if (length == 13 && frame.Length == 26)
            {
                total = 13;
            }
            if (total == length)
            {
                OnFrameBegin(length, strict, captureRaw);
                // Raw bytes reach OnFrameDataRead before parsing, frame first and tail second.
                if (captureRaw)
                {
                    OnFrameDataRead(frame.Span);
                    if (tail.HasValue)
                    {
                        OnFrameDataRead(tail.Value.Span);
                    }
                }
                ProcessFrame(frame, tail, 0, strict, attenuation);
            }
            else
            {
                result = false;
                message = message + string.Format(ObfuscatedStringCache.GetString(667391048), total, length) + Environment.NewLine;
            }
        }
        catch (Exception ex)
        {
            result = false;
            message = message + ex.ToString() + Environment.NewLine;
        }
        return result;
    }

    /// <summary>
    /// Fills samples from bytes by index, with the tail numbered after the frame. Each parallel
    /// iteration writes its own index, so the iterations share no slot but may run in any order.
    /// </summary>
    protected void ProcessFrame(ReadOnlyMemory<byte> frame, ReadOnlyMemory<byte>? tail, int startIndex, bool strict, TraceData.InputAttenuation scheme)
    {
        SignalProfile.FrameParseState state = new SignalProfile.FrameParseState();
        state.Frame = frame;
        state.Owner = this;
        state.Strict = strict;
        state.Scheme = scheme;
        state.Tail = tail;
        // Pair mode: each sample takes the larger byte of its pair, which before correction and
        // offset maps to the lower level; for example, bytes 40 and 60 keep 60, giving -2000.
        if (length == 13 && state.Frame.Length == 26)
        {
            ushort pairCount = (ushort)((state.Frame.Length - startIndex) / 2);
            for (ushort index = 0; index < pairCount; index++)
            {
                ushort firstIndex = (ushort)(startIndex + index * 2);
                ushort secondIndex = (ushort)(firstIndex + 1);
                if (secondIndex >= state.Frame.Length)
                {
                    return;
                }
                byte first = state.Frame.Span[firstIndex];
                byte second = state.Frame.Span[secondIndex];
                byte strongest = first > second ? first : second;
                short value = ComputeSample(index, strongest, offset, state.Strict, state.Scheme);
                SetSampleRaw(index, value);
            }
            return;
        }
        if (startIndex < state.Frame.Length)
        {
            Parallel.For(startIndex, state.Frame.Length, state.ProcessSample);
        }
        // Tail byte i becomes sample frame length + i, so with a 20-byte frame tail byte 3 fills
        // sample 23.
        if (state.Tail.HasValue && !state.Tail.Value.IsEmpty)
        {
            SignalProfile.RangeWorkerState worker = new SignalProfile.RangeWorkerState();
            worker.State = state;
            worker.Offset = worker.State.Frame.Length;
            Parallel.For(0, worker.State.Tail.Value.Length, worker.ProcessRange);
        }
    }

    /// <summary>
    /// Maps a raw byte linearly to hundredths of a dB: raw 0 gives 1000, raw 40 gives -1000 and raw
    /// 255 gives -11750. When the profile ends above 6000, every sample also gets the
    /// position-based correction; the bias is added last.
    /// </summary>
    protected short ComputeSample(ushort index, byte raw, short bias, bool strict, TraceData.InputAttenuation scheme)
    {
        short value = (short)(raw * -50);
        value += 1000;
        if (GetEnd() > 6000d)
        {
            value = ScaleSample(index, value, scheme);
        }
        // This runs on Parallel.For threads, so OnSampleComputed overrides must tolerate
        // concurrent calls.
        if (strict)
        {
            OnSampleComputed(index, raw);
        }
        return (short)(value + bias);
    }

    public float GetValueAt(ushort index)
    {
        return GetLevelCorrected(index, null, false);
    }

    /// <summary>
    /// Rounds to the nearest step, halves to even: start 100, step 0.5 and frequency 101.3 give
    /// 2.6, then 3. A frequency below the start returns 65535, a quotient above 65535 throws
    /// OverflowException, and the result may lie past the last step.
    /// </summary>
    public ushort IndexOf(double frequency)
    {
        ushort index = ushort.MaxValue;
        double delta = frequency - GetStart();
        if (delta >= 0d)
        {
            index = Convert.ToUInt16(Math.Round(delta / GetStep()));
        }
        return index;
    }

    /// <summary>
    /// Searches the half-open index range, so the step at to is skipped, and ties keep the earliest
    /// index. An empty range, a from below the start, or all steps at short.MinValue return 0; to
    /// must map to at most length. Example: samples -5000, -3000, -3000, -4000 over 0..4 give 1.
    /// </summary>
    public ushort FindPeakIndex(double from, double to)
    {
        ushort peakIndex = 0;
        if (from > to)
        {
            to = from;
        }
        ushort first = IndexOf(from);
        ushort last = IndexOf(to);
        short peak = short.MinValue;
        for (ushort index = first; index < last; index++)
        {
            if (peak < GetSamples()[index])
            {
                peak = GetSamples()[index];
                peakIndex = index;
            }
        }
        return peakIndex;
    }

    public double GetPeakPosition(double from, double to)
    {
        return GetPosition(FindPeakIndex(from, to));
    }

    public float GetPeakLevel(double from, double to)
    {
        return GetValueAt(FindPeakIndex(from, to));
    }

    /// <summary>
    /// Because the search is half-open, the final step is not examined.
    /// </summary>
    public double GetOverallPeak()
    {
        return GetPeakPosition(StartX, GetEnd());
    }

    /// <summary>
    /// Layouts must match, otherwise nothing changes and false is returned; each step becomes its
    /// own uncalibrated level minus the other's.
    /// </summary>
    public bool Subtract(SignalProfile other)
    {
        if (!IsSameLayout(other))
        {
            return false;
        }
        for (ushort index = 0; index < GetLength(); index++)
        {
            float difference = GetValueAt(index) - other.GetValueAt(index);
            SetSample(index, difference);
        }
        return true;
    }

    /// <summary>
    /// Calibration is looked up at the step's position truncated to an int, so 433.92 uses 433. It
    /// applies only when a table is given and the flag is set.
    /// </summary>
    public float GetLevelCorrected(ushort index, CalibrationTable calibration, bool applyCalibration)
    {
        if (index < length)
        {
            if (calibration != null & applyCalibration)
            {
                return GetSamples()[index] / 100f + calibration.GetCorrection((int)GetPosition(index));
            }
            return GetSamples()[index] / 100f;
        }
        return -140f + GetOffset();
    }

    public double GetPosition(ushort index)
    {
        if (index < length)
        {
            return StartX + StepX * index;
        }
        return 0d;
    }

    public double GetRange()
    {
        return StepX * GetLastIndex();
    }

    /// <summary>
    /// Start and step may differ by less than 0.001, and the last index must be equal.
    /// </summary>
    public bool IsSameLayout(SignalProfile other)
    {
        return Math.Abs(other.GetStart() - GetStart()) < 0.001 && Math.Abs(other.GetStep() - GetStep()) < 0.001 && other.GetLastIndex() == GetLastIndex();
    }

    /// <summary>
    /// Stops at the first differing step and reports only that one, comparing levels with exact
    /// float equality; different lengths produce a length message and no value comparison.
    /// </summary>
    public bool CompareWith(SignalProfile other, out string message)
    {
        message = string.Empty;
        bool same = length == other.GetLength();
        if (same)
        {
            for (ushort index = 0; index < length; index++)
            {
                float own = GetValueAt(index);
                float theirs = other.GetValueAt(index);
                if (own != theirs)
                {
                    message = message + ObfuscatedStringCache.GetString(667391214) + index.ToString() + ObfuscatedStringCache.GetString(667408873) + own.ToString(ObfuscatedStringCache.GetString(667408125)) + ObfuscatedStringCache.GetString(667391272) + theirs.ToString(ObfuscatedStringCache.GetString(667408125)) + ObfuscatedStringCache.GetString(667403166) + Environment.NewLine;
                    same = false;
                    break;
                }
            }
        }
        else
        {
            message = message + ObfuscatedStringCache.GetString(667391283) + length.ToString() + ObfuscatedStringCache.GetString(667391356) + other.GetLength().ToString() + ObfuscatedStringCache.GetString(667403166) + Environment.NewLine;
        }
        return same;
    }

    /// <summary>
    /// Copies layout, samples and timestamp only; coordinates, quality, the CRC and completeness
    /// flags and the offset are not copied.
    /// </summary>
    public SignalProfile Clone()
    {
        SignalProfile copy = new SignalProfile(StartX, StepX, length);
        short[] source = GetSamples();
        short[] target = copy.GetSamples();
        Array.Copy(source, target, length);
        copy.SetTimestamp(GetTimestamp());
        return copy;
    }

    /// <summary>
    /// A newline precedes values 0, 16, 32 and so on, and a separator precedes every value after
    /// the first, so separators end lines rather than start them. A failure mid-loop returns the
    /// text built so far.
    /// </summary>
    public string ToText()
    {
        string text = ObfuscatedStringCache.GetString(667391365) + StartX.ToString(ObfuscatedStringCache.GetString(667386177)) + ObfuscatedStringCache.GetString(667391383) + StepX.ToString(ObfuscatedStringCache.GetString(667386177)) + ObfuscatedStringCache.GetString(667391383) + length.ToString() + ObfuscatedStringCache.GetString(667391386);
        try
        {
            for (ushort index = 0; index < length; index++)
            {
                if (index > 0)
                {
                    text += ObfuscatedStringCache.GetString(667406277);
                }
                if (index % 16 == 0)
                {
                    text += Environment.NewLine;
                }
                text += GetValueAt(index).ToString(ObfuscatedStringCache.GetString(667391413));
            }
        }
        catch
        {
        }
        return text;
    }

    /// <summary>
    /// Overwrites the file with one row per step: position, separator, level. Numbers use the
    /// current culture, so the separator must differ from its decimal mark; calibration applies
    /// whenever a table is passed.
    /// </summary>
    public void SaveCsv(string path, char separator, CalibrationTable calibration)
    {
        using (StreamWriter writer = new StreamWriter(path, false))
        {
            for (ushort index = 0; index < length; index++)
            {
                writer.Write(GetPosition(index).ToString(ObfuscatedStringCache.GetString(667386177)));
                writer.Write(separator);
                writer.Write(GetLevelCorrected(index, calibration, calibration != null).ToString(ObfuscatedStringCache.GetString(667386186)));
                writer.Write(Environment.NewLine);
            }
        }
    }

    /// <summary>
    /// Interpolates linearly between neighbouring steps, extrapolates from the first or last pair
    /// outside the sweep, and floors the result at -140. Example: positions 100 and 101 at -50 and
    /// -40 give -47.5 for 100.25 and -60 for 99.
    /// </summary>
    public double InterpolateLevel(double frequency)
    {
        if (GetLength() < 2)
        {
            throw new Exception(ObfuscatedStringCache.GetString(667386299));
        }
        int lower;
        int upper;
        if (frequency <= GetPosition(0))
        {
            lower = 0;
            upper = 1;
        }
        else if (frequency >= GetPosition((ushort)(GetLength() - 1)))
        {
            lower = GetLength() - 2;
            upper = GetLength() - 1;
        }
        else
        {
            // The binary search keeps lower below the frequency and upper at or above it until
            // they are adjacent; the 1000-iteration cap is far above the 16 halvings a 65535-step
            // sweep needs.
            lower = 0;
            upper = GetLength() - 1;
            ushort iterations = 0;
            for (; iterations < 1000 && upper > lower + 1; iterations++)
            {
                int middle = (upper + lower) / 2;
                if (frequency > GetPosition((ushort)middle))
                {
                    lower = middle;
                }
                else
                {
                    upper = middle;
                }
            }
            if (iterations >= 1000)
            {
                throw new Exception(ObfuscatedStringCache.GetString(667386354));
            }
        }
        double lowerPosition = GetPosition((ushort)lower);
        double upperPosition = GetPosition((ushort)upper);
        double lowerLevel = GetValueAt((ushort)lower);
        double upperLevel = GetValueAt((ushort)upper);
        return Math.Max(-140d, (frequency - lowerPosition) / (upperPosition - lowerPosition) * (upperLevel - lowerLevel) + lowerLevel);
    }

    /// <summary>
    /// Samples are ensured first so lazily loaded data is present. Over the same half-open range as
    /// FindPeakIndex, each step is converted to linear power, summed and converted back. An empty
    /// sum returns -140 plus the offset field over 100; for example, an offset of 250 gives -137.5.
    /// </summary>
    public double IntegratePower(double from, double to)
    {
        EnsureSamples(true);
        if (from > to)
        {
            to = from;
        }
        ushort first = IndexOf(from);
        ushort last = IndexOf(to);
        short[] samples = GetSamples();
        double power = 0d;
        for (ushort index = first; index < last; index++)
        {
            power += TraceData.DbToLinear(samples[index] / 100f);
        }
        if (power <= 0d)
        {
            return -140f + offset / 100f;
        }
        return TraceData.LinearToDb(power);
    }

    /// <summary>
    /// If the plain check fails and the profile has a peak, IsOwnerValid asks the owner to
    /// decompress and the check is repeated; otherwise the base runs with the caller's reload flag.
    /// </summary>
    protected override bool EnsureSamples(bool reload = true)
    {
        if (!base.EnsureSamples(false) && HasPeak() && IsOwnerValid())
        {
            return base.EnsureSamples(false);
        }
        return base.EnsureSamples(reload);
    }

    /// <summary>
    /// Only the first owner sticks: a later non-null owner is ignored until a null clears the
    /// reference.
    /// </summary>
    internal void SetOwner(TraceSet owner)
    {
        if (owner == null)
        {
            ownerReference = null;
            return;
        }
        if (ownerReference == null)
        {
            ownerReference = new WeakReference<TraceSet>(owner);
        }
    }

    /// <summary>
    /// Besides checking, this makes the owner decompress this profile's samples, then reports
    /// whether samples are now present.
    /// </summary>
    internal bool IsOwnerValid()
    {
        if (!HasPeak())
        {
            return false;
        }
        TraceSet owner;
        if (ownerReference == null || !ownerReference.TryGetTarget(out owner) || owner == null)
        {
            return false;
        }
        string message;
        if (!owner.DecompressTrace(this, false, out message))
        {
            return false;
        }
        return base.EnsureSamples(false);
    }

    /// <summary>
    /// Returns true without work when there is no peak or samples already exist. Otherwise
    /// validation runs, and readiness means samples now exist; a validation message is passed out
    /// even when loading succeeded.
    /// </summary>
    internal bool TryInitialize(TraceSet owner, out string message)
    {
        message = null;
        if (!HasPeak() || GetSamples() != null)
        {
            return true;
        }
        bool ready = false;
        try
        {
            string validationMessage;
            TryValidate(owner, false, out validationMessage);
            if (!string.IsNullOrEmpty(validationMessage))
            {
                message = validationMessage;
            }
            ready = GetSamples() != null;
        }
        catch (Exception ex)
        {
            message = ex.Message;
            ready = false;
        }
        return ready;
    }

    /// <summary>
    /// Writes the given levels, not this profile's samples, and only when their count matches the
    /// step count; otherwise the inner element gets a marker attribute instead of values. Values
    /// are divided by 100 and formatted with invariant culture.
    /// </summary>
    internal void WriteXml(XmlWriter writer, int index, short[] levels)
    {
        CultureInfo culture = CultureInfo.InvariantCulture;
        writer.WriteStartElement(ObfuscatedStringCache.GetString(667391416));
        writer.WriteAttributeString(ObfuscatedStringCache.GetString(667391436), index.ToString(culture));
        writer.WriteAttributeString(ObfuscatedStringCache.GetString(667391440), FormatTimestamp());
        writer.WriteAttributeString(ObfuscatedStringCache.GetString(667391459), CoordinatesText() ?? string.Empty);
        writer.WriteAttributeString(ObfuscatedStringCache.GetString(667391477), QualityText() ?? string.Empty);
        writer.WriteAttributeString(ObfuscatedStringCache.GetString(667391480), GetOffset().ToString(ObfuscatedStringCache.GetString(667391496), culture));
        writer.WriteStartElement(ObfuscatedStringCache.GetString(667391507));
        writer.WriteAttributeString(ObfuscatedStringCache.GetString(667391532), ObfuscatedStringCache.GetString(667386907));
        if (levels != null && levels.Length == GetLength())
        {
            int valuesInLine = 0;
            StringBuilder line = new StringBuilder(256);
            int count = levels.Length;
            for (int position = 0; position < count; position++)
            {
                if (position > 0)
                {
                    line.Append(' ');
                }
                double level = levels[position] / 100d;
                line.Append(level.ToString(ObfuscatedStringCache.GetString(667391543), culture));
                valuesInLine++;
                // Every 32 values the line is flushed with a cached break string; the next chunk
                // still starts with a space, because only position 0 skips it.
                if (valuesInLine == 32)
                {
                    writer.WriteString(line.ToString());
                    writer.WriteString(ObfuscatedStringCache.GetString(667412119));
                    line.Clear();
                    valuesInLine = 0;
                }
            }
            if (line.Length > 0)
            {
                writer.WriteString(line.ToString());
            }
        }
        else
        {
            writer.WriteAttributeString(ObfuscatedStringCache.GetString(667391544), ObfuscatedStringCache.GetString(667391566));
        }
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// The hooks do nothing here; OnFrameBegin and OnFrameDataRead run on the calling thread before
    /// parsing.
    /// </summary>
    protected virtual void OnFrameBegin(int count, bool strict, bool captureRaw)
    {
    }

    protected virtual void OnSampleComputed(int index, byte raw)
    {
    }

    protected virtual void OnFrameDataRead(ReadOnlySpan<byte> data)
    {
    }

    private sealed class RangeWorkerState
    {
        public int Offset;
        public SignalProfile.FrameParseState State;

        public RangeWorkerState()
        {
        }

        internal void ProcessRange(int index)
        {
            byte raw = State.Tail.Value.Span[index];
            int position = Offset + index;
            short value = State.Owner.ComputeSample((ushort)position, raw, State.Owner.offset, State.Strict, State.Scheme);
            State.Owner.SetSampleRaw((ushort)position, value);
        }
    }

    private sealed class FrameParseState
    {
        public ReadOnlyMemory<byte> Frame;
        public SignalProfile Owner;
        public bool Strict;
        public TraceData.InputAttenuation Scheme;
        public ReadOnlyMemory<byte>? Tail;

        public FrameParseState()
        {
        }

        internal void ProcessSample(int index)
        {
            ReadOnlySpan<byte> data = Frame.Span;
            byte raw = data[index];
            short value = Owner.ComputeSample((ushort)index, raw, Owner.offset, Strict, Scheme);
            Owner.SetSampleRaw((ushort)index, value);
        }
    }
}
