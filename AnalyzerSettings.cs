/*
 * Holds one device configuration as a flat set of public fields, filled either from a JSON file or
 * by decoding the ASCII configuration frames the device sends. TryParseFrame chooses a layout from
 * the frame's leading header bytes and its minimum length. It then reads fixed-width decimal
 * fields at set offsets through ParseInt and ParseDouble and scales them into the stored units.
 * SaveToFile and LoadFromFile round-trip the public fields through Newtonsoft.Json, and the copy
 * constructor clones an instance field by field.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;

internal sealed class AnalyzerSettings
{
    /// <summary>
    /// The JsonProperty names fix the keys used in the JSON file. Renaming a C# field leaves saved
    /// files unaffected, but changing one of these strings makes older files load that key with its
    /// constructor default.
    /// </summary>
    [JsonProperty("StartMHZ")]
    public double StartFrequencyMHz;
    [JsonProperty("StepMHZ")]
    public double StepFrequencyMHz;
    [JsonProperty("AmplitudeTopDBM")]
    public double AmplitudeTopDbm;
    [JsonProperty("AmplitudeBottomDBM")]
    public double AmplitudeBottomDbm;
    [JsonProperty("FreqSpectrumDataPoints")]
    public ushort FreqSpectrumDataPoints;
    [JsonProperty("ExpansionBoardActive")]
    public bool ExpansionBoardActive;
    [JsonProperty("Mode")]
    public TraceData.AnalyzerMode Mode;
    [JsonProperty("Modulation")]
    public TraceData.ModulationMode Modulation;
    [JsonProperty("MinFreqMHZ")]
    public double MinFrequencyMHz;
    [JsonProperty("MaxFreqMHZ")]
    public double MaxFrequencyMHz;
    [JsonProperty("MaxSpanMHZ")]
    public double MaxSpanMHz;
    [JsonProperty("RBWKHZ")]
    public double RbwKHz;
    [JsonProperty("Offset_dB")]
    public float OffsetDb;
    [JsonProperty("Calculator")]
    public TraceData.TraceType Calculator;
    [JsonProperty("Baudrate")]
    public uint Baudrate;
    [JsonProperty("ThresholdDBM")]
    public float ThresholdDbm;
    [JsonProperty("ZALRENIAGenHighPowerSwitch")]
    public bool ZalreniaGenHighPowerSwitch;
    [JsonProperty("ZALRENIAGenPowerLevel")]
    public byte ZalreniaGenPowerLevel;
    [JsonProperty("ZALRENIAGenCWFreqMHZ")]
    public double ZalreniaGenCwFrequencyMHz;
    [JsonProperty("ZALRENIAGenExpansionPowerDBM")]
    public double ZalreniaGenExpansionPowerDbm;
    [JsonProperty("ZALRENIAGenSweepWaitMS")]
    public ushort ZalreniaGenSweepWaitMs;
    [JsonProperty("ZALRENIAGenPowerON")]
    public bool ZalreniaGenPowerOn;
    [JsonProperty("ZALRENIAGenStartHighPowerSwitch")]
    public bool ZalreniaGenStartHighPowerSwitch;
    [JsonProperty("ZALRENIAGenStopHighPowerSwitch")]
    public bool ZalreniaGenStopHighPowerSwitch;
    [JsonProperty("ZALRENIAGenStartPowerLevel")]
    public byte ZalreniaGenStartPowerLevel;
    [JsonProperty("ZALRENIAGenStopPowerLevel")]
    public byte ZalreniaGenStopPowerLevel;
    [JsonProperty("RFGenSweepPowerSteps")]
    public ushort RfGenSweepPowerSteps;
    [JsonProperty("ZALRENIAGenExpansionPowerStepDBM")]
    public double ZalreniaGenExpansionPowerStepDbm;
    [JsonProperty("ZALRENIAGenExpansionPowerStartDBM")]
    public double ZalreniaGenExpansionPowerStartDbm;
    [JsonProperty("ZALRENIAGenExpansionPowerStopDBM")]
    public double ZalreniaGenExpansionPowerStopDbm;
    /// <summary>
    /// Fields without JsonProperty are still serialized as public fields, under their own C# names.
    /// </summary>
    public TraceData.MotionMode ePowerMeterMode;
    public ushort nPowerMeterSamples;
    public ushort nPowerMeterSampleTimeUS;
    public bool bPowerMeterTriggerPositive;
    public double fPowerMeterFreqMHZ;
    public short nPowerMeterTriggerDBM;
    public TraceData.DirectionMode eZeroSpanMode;
    public double fZeroSpanFreqMHZ;
    public double fZeroSpanRBW_KHZ;
    public short nZeroSpanThresholdDBM;
    public ushort nZeroSpanSamples;
    public ushort nZeroSpanSampleTimeUS;
    public bool bZeroSpanTriggerPositive;
    public ushort nSweepIgnoreRegions;

    /// <summary>
    /// Newtonsoft.Json builds instances through this parameterless constructor, so any key missing
    /// from a loaded file keeps the default set here, such as -100 for the expansion power or 1000
    /// samples for the power meter and zero span.
    /// </summary>
    public AnalyzerSettings()
    {
        StartFrequencyMHz = 0d;
        StepFrequencyMHz = 0d;
        AmplitudeTopDbm = 0d;
        AmplitudeBottomDbm = 0d;
        FreqSpectrumDataPoints = 0;
        ExpansionBoardActive = false;
        Mode = TraceData.AnalyzerMode.MODE_NONE;
        MinFrequencyMHz = 0d;
        MaxFrequencyMHz = 0d;
        MaxSpanMHz = 0d;
        RbwKHz = 0d;
        OffsetDb = 0f;
        Baudrate = 0u;
        Modulation = TraceData.ModulationMode.MODULATION_NONE;
        ThresholdDbm = 0f;
        ZalreniaGenSweepWaitMs = 0;
        ZalreniaGenHighPowerSwitch = false;
        ZalreniaGenPowerLevel = 0;
        ZalreniaGenCwFrequencyMHz = 0d;
        ZalreniaGenPowerOn = false;
        ZalreniaGenExpansionPowerDbm = -100d;
        ZalreniaGenStartHighPowerSwitch = false;
        ZalreniaGenStopHighPowerSwitch = false;
        ZalreniaGenStartPowerLevel = 0;
        ZalreniaGenStopPowerLevel = 1;
        RfGenSweepPowerSteps = 0;
        ZalreniaGenExpansionPowerStepDbm = 0.25;
        ZalreniaGenExpansionPowerStartDbm = -100d;
        ZalreniaGenExpansionPowerStopDbm = 10d;
        Calculator = TraceData.TraceType.UNKNOWN;
        ePowerMeterMode = default(TraceData.MotionMode);
        nPowerMeterSamples = 1000;
        bPowerMeterTriggerPositive = true;
        fPowerMeterFreqMHZ = 1000d;
        nPowerMeterSampleTimeUS = 100;
        nPowerMeterTriggerDBM = -40;
        eZeroSpanMode = default(TraceData.DirectionMode);
        fZeroSpanRBW_KHZ = 0d;
        nZeroSpanThresholdDBM = -120;
        nZeroSpanSamples = 1000;
        bZeroSpanTriggerPositive = true;
        fZeroSpanFreqMHZ = 1000d;
        nZeroSpanSampleTimeUS = 100;
    }

    /// <summary>
    /// Copies the listed fields one by one from source; a field not listed here keeps its default
    /// in the copy.
    /// </summary>
    public AnalyzerSettings(AnalyzerSettings source)
    {
        StartFrequencyMHz = source.StartFrequencyMHz;
        StepFrequencyMHz = source.StepFrequencyMHz;
        AmplitudeTopDbm = source.AmplitudeTopDbm;
        AmplitudeBottomDbm = source.AmplitudeBottomDbm;
        FreqSpectrumDataPoints = source.FreqSpectrumDataPoints;
        ExpansionBoardActive = source.ExpansionBoardActive;
        Mode = source.Mode;
        MinFrequencyMHz = source.MinFrequencyMHz;
        MaxFrequencyMHz = source.MaxFrequencyMHz;
        MaxSpanMHz = source.MaxSpanMHz;
        RbwKHz = source.RbwKHz;
        OffsetDb = source.OffsetDb;
        Calculator = source.Calculator;
        Baudrate = source.Baudrate;
        Modulation = source.Modulation;
        ThresholdDbm = source.ThresholdDbm;
        ZalreniaGenHighPowerSwitch = source.ZalreniaGenHighPowerSwitch;
        ZalreniaGenPowerLevel = source.ZalreniaGenPowerLevel;
        ZalreniaGenCwFrequencyMHz = source.ZalreniaGenCwFrequencyMHz;
        ZalreniaGenExpansionPowerDbm = source.ZalreniaGenExpansionPowerDbm;
        ZalreniaGenSweepWaitMs = source.ZalreniaGenSweepWaitMs;
        ZalreniaGenPowerOn = source.ZalreniaGenPowerOn;
        ZalreniaGenStartHighPowerSwitch = source.ZalreniaGenStartHighPowerSwitch;
        ZalreniaGenStopHighPowerSwitch = source.ZalreniaGenStopHighPowerSwitch;
        ZalreniaGenStartPowerLevel = source.ZalreniaGenStartPowerLevel;
        ZalreniaGenStopPowerLevel = source.ZalreniaGenStopPowerLevel;
        RfGenSweepPowerSteps = source.RfGenSweepPowerSteps;
        ZalreniaGenExpansionPowerStepDbm = source.ZalreniaGenExpansionPowerStepDbm;
        ZalreniaGenExpansionPowerStartDbm = source.ZalreniaGenExpansionPowerStartDbm;
        ZalreniaGenExpansionPowerStopDbm = source.ZalreniaGenExpansionPowerStopDbm;
        ePowerMeterMode = source.ePowerMeterMode;
        nPowerMeterSamples = source.nPowerMeterSamples;
        bPowerMeterTriggerPositive = source.bPowerMeterTriggerPositive;
        fPowerMeterFreqMHZ = source.fPowerMeterFreqMHZ;
        nPowerMeterSampleTimeUS = source.nPowerMeterSampleTimeUS;
        nPowerMeterTriggerDBM = source.nPowerMeterTriggerDBM;
        eZeroSpanMode = source.eZeroSpanMode;
        fZeroSpanRBW_KHZ = source.fZeroSpanRBW_KHZ;
        fZeroSpanFreqMHZ = source.fZeroSpanFreqMHZ;
        nZeroSpanThresholdDBM = source.nZeroSpanThresholdDBM;
        nZeroSpanSamples = source.nZeroSpanSamples;
        bZeroSpanTriggerPositive = source.bZeroSpanTriggerPositive;
        nZeroSpanSampleTimeUS = source.nZeroSpanSampleTimeUS;
        nSweepIgnoreRegions = source.nSweepIgnoreRegions;
    }

    /// <summary>
    /// Each header holds the ASCII bytes of a cached string, and TryParseFrame matches frames
    /// against these only by their leading bytes.
    /// </summary>
    private static readonly byte[] SweepConfigHeader = Encoding.ASCII.GetBytes(ObfuscatedStringCache.GetString(667386425));
    private static readonly byte[] SweepConfigHeaderExtended = Encoding.ASCII.GetBytes(ObfuscatedStringCache.GetString(667386446));
    private static readonly byte[] SweepConfigHeaderWide = Encoding.ASCII.GetBytes(ObfuscatedStringCache.GetString(667386451));
    private static readonly byte[] GeneratorConfigHeader = Encoding.ASCII.GetBytes(ObfuscatedStringCache.GetString(667386464));
    private static readonly byte[] ExpansionGeneratorConfigHeader = Encoding.ASCII.GetBytes(ObfuscatedStringCache.GetString(667386475));
    private static readonly byte[] DeviceConfigHeader = Encoding.ASCII.GetBytes(ObfuscatedStringCache.GetString(667386494));
    private static readonly byte[] ZeroSpanConfigHeader = Encoding.ASCII.GetBytes(ObfuscatedStringCache.GetString(667386499));
    private static readonly byte[] PowerMeterConfigHeader = Encoding.ASCII.GetBytes(ObfuscatedStringCache.GetString(667386512));

    /// <summary>
    /// Derived from the data point count and written to JSON; because it has no setter, it is not
    /// read back on load. When FreqSpectrumDataPoints is 0, the ushort cast wraps to 65535.
    /// </summary>
    [JsonProperty("FreqSpectrumSteps")]
    public ushort FreqSpectrumSteps
    {
        get
        {
            return (ushort)(FreqSpectrumDataPoints - 1);
        }
    }

    /// <summary>
    /// Overwrites the file at path with indented JSON of the public fields.
    /// </summary>
    public void SaveToFile(string path)
    {
        string json = JsonConvert.SerializeObject(this, Formatting.Indented);
        File.WriteAllText(path, json);
    }

    /// <summary>
    /// Keys absent from the file keep the constructor defaults; file and JSON errors propagate to
    /// the caller.
    /// </summary>
    public static AnalyzerSettings LoadFromFile(string path)
    {
        return JsonConvert.DeserializeObject<AnalyzerSettings>(File.ReadAllText(path));
    }

    /// <summary>
    /// Accepts an optional sign followed by ASCII decimal digits only. Spaces, dots or any other
    /// byte throw FormatException, which TryParseFrame turns into a false result. For example,
    /// "-040" gives -40, and a lone sign gives 0.
    /// </summary>
    private static int ParseInt(ReadOnlySpan<byte> text)
    {
        if (text.IsEmpty)
        {
            throw new FormatException(ObfuscatedStringCache.GetString(667386533));
        }
        bool negative = false;
        int value = 0;
        int start = 0;
        if (text[0] == '-')
        {
            negative = true;
            start = 1;
        }
        else if (text[0] == '+')
        {
            start = 1;
        }
        for (int i = start; i < text.Length; i++)
        {
            byte digit = text[i];
            if (digit < '0' || digit > '9')
            {
                throw new FormatException(ObfuscatedStringCache.GetString(667386559));
            }
            value = value * 10 + (digit - '0');
        }
        if (!negative)
        {
            return value;
        }
        return -value;
    }

    /// <summary>
    /// Decodes the bytes as ASCII and parses them with the invariant culture, so the period is the
    /// decimal separator whatever the user's locale.
    /// </summary>
    private static double ParseDouble(ReadOnlySpan<byte> text)
    {
        return double.Parse(Encoding.ASCII.GetString(text.ToArray()), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Updates fields in place from one frame and returns whether a layout was recognized and
    /// decoded. Only the fields of the matched layout change, and all others keep their earlier
    /// values. Any exception while decoding yields false, but fields assigned before the failure
    /// keep their new values.
    /// </summary>
    public bool TryParseFrame(ReadOnlySpan<byte> frame)
    {
        bool result = true;
        try
        {
            // The three sweep headers share one layout; the extended and wide forms differ only in
            // using a five-digit data point count.
            if (frame.Length >= 60 &&
                (frame.StartsWith((ReadOnlySpan<byte>)SweepConfigHeader) ||
                 frame.StartsWith((ReadOnlySpan<byte>)SweepConfigHeaderExtended) ||
                 frame.StartsWith((ReadOnlySpan<byte>)SweepConfigHeaderWide)))
            {
                // Fields start after the 6-byte prefix and are separated by one byte each, so
                // every read is followed by a skip of its width plus one.
                int index = 6;
                // Seven digits divided by 1000; for example, 0100000 gives 100.0.
                StartFrequencyMHz = ParseInt(frame.Slice(index, 7)) / 1000d;
                index += 8;
                // The step field is 7 or 8 digits long. The position of the following comma
                // decides which, and moves index to 22 or 23.
                if (frame[index + 7] == ',')
                {
                    StepFrequencyMHz = ParseInt(frame.Slice(index, 7)) / 1e+06;
                    index += 8;
                }
                else if (frame[index + 8] == ',')
                {
                    StepFrequencyMHz = ParseInt(frame.Slice(index, 8)) / 1e+06;
                    index += 9;
                }
                // Amplitudes are signed four-character fields such as -120, stored without
                // scaling.
                AmplitudeTopDbm = ParseInt(frame.Slice(index, 4));
                index += 5;
                AmplitudeBottomDbm = ParseInt(frame.Slice(index, 4));
                index += 5;
                // Extended and wide frames carry five digits for the point count, and the extra
                // index++ together with the shared += 4 steps past them. In a basic frame with a
                // 7-digit step, the count occupies bytes 32 to 35 and index ends at 36.
                if (frame.StartsWith((ReadOnlySpan<byte>)SweepConfigHeaderExtended) ||
                    frame.StartsWith((ReadOnlySpan<byte>)SweepConfigHeaderWide))
                {
                    FreqSpectrumDataPoints = (ushort)ParseInt(frame.Slice(index, 5));
                    index++;
                }
                else
                {
                    FreqSpectrumDataPoints = (ushort)ParseInt(frame.Slice(index, 4));
                }
                index += 4;
                // From here on, offsets are relative to index: the expansion flag is at +1 and the
                // mode at +3. The minimum, maximum and span frequencies follow at +7, +15 and +23,
                // each seven digits divided by 1000.
                ExpansionBoardActive = frame[index + 1] == '1';
                Mode = (TraceData.AnalyzerMode)ParseInt(frame.Slice(index + 3, 3));
                MinFrequencyMHz = ParseInt(frame.Slice(index + 7, 7)) / 1000d;
                MaxFrequencyMHz = ParseInt(frame.Slice(index + 15, 7)) / 1000d;
                MaxSpanMHz = ParseInt(frame.Slice(index + 23, 7)) / 1000d;
                // The trailing fields are optional. Each is read only when the frame reaches the
                // separator before it, at +30, +36, +41 and +45, so shorter frames still parse.
                if (frame.Length > index + 30)
                {
                    RbwKHz = ParseInt(frame.Slice(index + 31, 5));
                }
                if (frame.Length > index + 36)
                {
                    OffsetDb = ParseInt(frame.Slice(index + 37, 4));
                }
                if (frame.Length > index + 41)
                {
                    Calculator = (TraceData.TraceType)ParseInt(frame.Slice(index + 42, 3));
                }
                if (frame.Length > index + 45)
                {
                    nSweepIgnoreRegions = (ushort)ParseInt(frame.Slice(index + 46, 2));
                }
            }
            else if (frame.Length >= 29 && frame.StartsWith((ReadOnlySpan<byte>)GeneratorConfigHeader))
            {
                // The byte at offset 4 selects the generator sub-layout. Each case reads its own
                // fixed offsets and sets Mode; an unknown selector sets MODE_NONE and returns
                // false.
                switch ((char)frame[4])
                {
                    case '*':
                        StartFrequencyMHz = ParseInt(frame.Slice(6, 7)) / 1000d;
                        ZalreniaGenCwFrequencyMHz = ParseInt(frame.Slice(14, 7)) / 1000d;
                        // The frame carries a step count, so one is added to get data points; for
                        // example, 0100 gives 101.
                        FreqSpectrumDataPoints = (ushort)(ParseInt(frame.Slice(22, 4)) + 1);
                        StepFrequencyMHz = ParseInt(frame.Slice(27, 7)) / 1000d;
                        ZalreniaGenHighPowerSwitch = frame[35] == '1';
                        // Power levels are a single ASCII digit, converted to a number by
                        // subtracting '0'.
                        ZalreniaGenPowerLevel = (byte)(frame[37] - '0');
                        RfGenSweepPowerSteps = (ushort)ParseInt(frame.Slice(39, 4));
                        ZalreniaGenStartHighPowerSwitch = frame[44] == '1';
                        ZalreniaGenStartPowerLevel = (byte)(frame[46] - '0');
                        ZalreniaGenStopHighPowerSwitch = frame[48] == '1';
                        ZalreniaGenStopPowerLevel = (byte)(frame[50] - '0');
                        ZalreniaGenPowerOn = frame[52] == '1';
                        ZalreniaGenSweepWaitMs = (ushort)ParseInt(frame.Slice(54, 5));
                        Mode = TraceData.AnalyzerMode.MODE_NONE;
                        break;
                    case 'A':
                        ZalreniaGenCwFrequencyMHz = ParseInt(frame.Slice(6, 7)) / 1000d;
                        RfGenSweepPowerSteps = (ushort)ParseInt(frame.Slice(14, 4));
                        ZalreniaGenStartHighPowerSwitch = frame[19] == '1';
                        ZalreniaGenStartPowerLevel = (byte)(frame[21] - '0');
                        ZalreniaGenStopHighPowerSwitch = frame[23] == '1';
                        ZalreniaGenStopPowerLevel = (byte)(frame[25] - '0');
                        ZalreniaGenPowerOn = frame[27] == '1';
                        ZalreniaGenSweepWaitMs = (ushort)ParseInt(frame.Slice(29, 5));
                        Mode = TraceData.AnalyzerMode.MODE_GEN_SWEEP_AMP;
                        break;
                    case 'F':
                        StartFrequencyMHz = ParseInt(frame.Slice(6, 7)) / 1000d;
                        FreqSpectrumDataPoints = (ushort)(ParseInt(frame.Slice(14, 4)) + 1);
                        StepFrequencyMHz = ParseInt(frame.Slice(19, 7)) / 1000d;
                        ZalreniaGenHighPowerSwitch = frame[27] == '1';
                        ZalreniaGenPowerLevel = (byte)(frame[29] - '0');
                        ZalreniaGenPowerOn = frame[31] == '1';
                        ZalreniaGenSweepWaitMs = (ushort)ParseInt(frame.Slice(33, 5));
                        Mode = TraceData.AnalyzerMode.MODE_GEN_SWEEP_FREQ;
                        break;
                    case 'G':
                        ZalreniaGenCwFrequencyMHz = ParseInt(frame.Slice(14, 7)) / 1000d;
                        FreqSpectrumDataPoints = (ushort)(ParseInt(frame.Slice(22, 4)) + 1);
                        StepFrequencyMHz = ParseInt(frame.Slice(27, 7)) / 1000d;
                        ZalreniaGenHighPowerSwitch = frame[35] == '1';
                        ZalreniaGenPowerLevel = (byte)(frame[37] - '0');
                        ZalreniaGenPowerOn = frame[39] == '1';
                        Mode = TraceData.AnalyzerMode.MODE_GEN_CW;
                        break;
                    default:
                        Mode = TraceData.AnalyzerMode.MODE_NONE;
                        result = false;
                        break;
                }
            }
            else if (frame.Length >= 20 && frame.StartsWith((ReadOnlySpan<byte>)ExpansionGeneratorConfigHeader))
            {
                // Uses the same selector scheme as the generator frame, but power is read as
                // decimal text through ParseDouble instead of as a switch flag and a level digit.
                switch ((char)frame[4])
                {
                    case '*':
                        StartFrequencyMHz = ParseInt(frame.Slice(6, 7)) / 1000d;
                        ZalreniaGenCwFrequencyMHz = ParseInt(frame.Slice(14, 7)) / 1000d;
                        FreqSpectrumDataPoints = (ushort)(ParseInt(frame.Slice(22, 4)) + 1);
                        StepFrequencyMHz = ParseInt(frame.Slice(27, 7)) / 1000d;
                        // Five-character decimal fields such as -10.5 are read with the invariant
                        // culture.
                        ZalreniaGenExpansionPowerDbm = ParseDouble(frame.Slice(35, 5));
                        ZalreniaGenExpansionPowerStepDbm = ParseDouble(frame.Slice(41, 5));
                        ZalreniaGenExpansionPowerStartDbm = ParseDouble(frame.Slice(47, 5));
                        ZalreniaGenExpansionPowerStopDbm = ParseDouble(frame.Slice(53, 5));
                        ZalreniaGenPowerOn = frame[59] == '1';
                        ZalreniaGenSweepWaitMs = (ushort)ParseInt(frame.Slice(61, 5));
                        Mode = TraceData.AnalyzerMode.MODE_NONE;
                        break;
                    case 'A':
                        ZalreniaGenCwFrequencyMHz = ParseInt(frame.Slice(6, 7)) / 1000d;
                        ZalreniaGenExpansionPowerStepDbm = ParseDouble(frame.Slice(14, 5));
                        ZalreniaGenExpansionPowerStartDbm = ParseDouble(frame.Slice(20, 5));
                        ZalreniaGenExpansionPowerStopDbm = ParseDouble(frame.Slice(26, 5));
                        ZalreniaGenPowerOn = frame[32] == '1';
                        ZalreniaGenSweepWaitMs = (ushort)ParseInt(frame.Slice(34, 5));
                        Mode = TraceData.AnalyzerMode.MODE_GEN_SWEEP_AMP;
                        break;
                    case 'F':
                        StartFrequencyMHz = ParseInt(frame.Slice(6, 7)) / 1000d;
                        FreqSpectrumDataPoints = (ushort)(ParseInt(frame.Slice(14, 4)) + 1);
                        StepFrequencyMHz = ParseInt(frame.Slice(19, 7)) / 1000d;
                        ZalreniaGenExpansionPowerDbm = ParseDouble(frame.Slice(27, 5));
                        ZalreniaGenPowerOn = frame[33] == '1';
                        ZalreniaGenSweepWaitMs = (ushort)ParseInt(frame.Slice(35, 5));
                        Mode = TraceData.AnalyzerMode.MODE_GEN_SWEEP_FREQ;
                        break;
                    case 'G':
                        ZalreniaGenCwFrequencyMHz = ParseInt(frame.Slice(6, 7)) / 1000d;
                        ZalreniaGenExpansionPowerDbm = ParseDouble(frame.Slice(14, 5));
                        ZalreniaGenPowerOn = frame[20] == '1';
                        Mode = TraceData.AnalyzerMode.MODE_GEN_CW;
                        break;
                    default:
                        Mode = TraceData.AnalyzerMode.MODE_NONE;
                        result = false;
                        break;
                }
            }
            else if (frame.Length >= 10 && frame.StartsWith((ReadOnlySpan<byte>)DeviceConfigHeader))
            {
                // Device frame: the start frequency, expansion flag, mode, a baud divisor,
                // modulation, RBW and threshold, each at a fixed offset.
                StartFrequencyMHz = ParseInt(frame.Slice(6, 7)) / 1000d;
                ExpansionBoardActive = frame[14] == '1';
                Mode = (TraceData.AnalyzerMode)ParseInt(frame.Slice(16, 3));
                int divisor = ParseInt(frame.Slice(20, 5));
                // Baudrate is 16000000 divided by the divisor and rounded; for example, a divisor
                // of 32 gives 500000.
                Baudrate = (uint)Math.Round(Convert.ToDouble(16000000u, CultureInfo.InvariantCulture) / divisor);
                Modulation = (TraceData.ModulationMode)ParseInt(frame.Slice(26, 1));
                RbwKHz = ParseInt(frame.Slice(28, 5));
                // The threshold field is scaled by -0.5, so 180 becomes -90.
                ThresholdDbm = (float)(-0.5 * ParseDouble(frame.Slice(34, 3)));
            }
            else if (frame.Length >= 31 && frame.StartsWith((ReadOnlySpan<byte>)PowerMeterConfigHeader))
            {
                // Power meter and zero span frames set Mode directly, because their header alone
                // identifies the mode.
                Mode = TraceData.AnalyzerMode.MODE_POWER_METER;
                ePowerMeterMode = (TraceData.MotionMode)ParseInt(frame.Slice(6, 1));
                nPowerMeterSampleTimeUS = (ushort)ParseInt(frame.Slice(8, 5));
                // The frequency is read as decimal text and divided by 1000.
                fPowerMeterFreqMHZ = ParseDouble(frame.Slice(14, 7)) / 1000d;
                bPowerMeterTriggerPositive = frame[22] == '1';
                nPowerMeterSamples = (ushort)ParseInt(frame.Slice(24, 5));
                // The trigger level is a signed four-character field narrowed to short; for
                // example, -040 gives -40.
                nPowerMeterTriggerDBM = (short)ParseInt(frame.Slice(30, 4));
            }
            else if (frame.Length >= 36 && frame.StartsWith((ReadOnlySpan<byte>)ZeroSpanConfigHeader))
            {
                Mode = TraceData.AnalyzerMode.MODE_ZERO_SPAN;
                eZeroSpanMode = (TraceData.DirectionMode)ParseInt(frame.Slice(6, 1));
                nZeroSpanSampleTimeUS = (ushort)ParseInt(frame.Slice(8, 5));
                fZeroSpanFreqMHZ = ParseDouble(frame.Slice(14, 7)) / 1000d;
                bZeroSpanTriggerPositive = frame[22] == '1';
                nZeroSpanSamples = (ushort)ParseInt(frame.Slice(24, 5));
                nZeroSpanThresholdDBM = (short)ParseInt(frame.Slice(30, 4));
                // Zero span adds an RBW field at offset 35, which is also divided by 1000.
                fZeroSpanRBW_KHZ = ParseDouble(frame.Slice(35, 7)) / 1000d;
            }
            else
            {
                // Either no header matched or the frame was too short for its layout, and no field
                // is changed.
                result = false;
            }
        }
        catch
        {
            // Catches every exception, including the FormatException thrown by ParseInt and
            // ParseDouble.
            result = false;
        }
        return result;
    }

    /// <summary>
    /// True only for the three generator modes; every other mode, including power meter and zero
    /// span, returns false.
    /// </summary>
    public bool IsGeneratorMode()
    {
        return Mode == TraceData.AnalyzerMode.MODE_GEN_CW || Mode == TraceData.AnalyzerMode.MODE_GEN_SWEEP_AMP || Mode == TraceData.AnalyzerMode.MODE_GEN_SWEEP_FREQ;
    }
}
