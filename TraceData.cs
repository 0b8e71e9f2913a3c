/*
 * Stores one sweep as 16-bit samples in hundredths of a dB, so -45.67 is held as -4567, and
 * short.MinValue marks an unset point. Samples are allocated lazily by EnsureSamples, which
 * GetSamples and every analysis method go through. The stored offset uses the same hundredths
 * scale. Static helpers apply a frequency-dependent correction per input path, convert between
 * dBm, dBµV and watts, and pick a display prefix. The mean and clear operations run in parallel
 * through small worker objects that share the array.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

#nullable disable
internal partial class TraceData
{
  /// <summary>
  /// Accumulated offset in hundredths of a dB. GetOffset divides it by 100, and SetOffset
  /// multiplies by 100 and rounds.
  /// </summary>
  protected short offset;
  protected ushort length;
  private short[] samples;
  /// <summary>
  /// A value of -1 means no peak. ClearPeak restores it and also zeroes markerIndex.
  /// </summary>
  protected int peakIndex = -1;
  private DateTime timestamp;
  protected ushort markerIndex;
  /// <summary>
  /// Rows are sorted by descending threshold, so ApplyCorrection takes the first row at or below
  /// the frequency. Each row holds one correction in hundredths of a dB per input, indexed by
  /// InputAttenuation.
  /// </summary>
  private static readonly (double, short[])[] correctionTable = new (double, short[])[22]
  {
    (7500.0, new short[3]{ (short) 900, (short) 300, (short) 1500 }),
    (7440.0, new short[3]{ (short) 900, (short) 300, (short) 1300 }),
    (7400.0, new short[3]{ (short) 850, (short) 253, (short) 1150 }),
    (7350.0, new short[3]{ (short) 850, (short) 250, (short) 1050 }),
    (7300.0, new short[3]{ (short) 800, (short) 250, (short) 950 }),
    (7250.0, new short[3]{ (short) 800, (short) 350, (short) 850 }),
    (7200.0, new short[3]{ (short) 800, (short) 400, (short) 750 }),
    (7150.0, new short[3]{ (short) 800, (short) 400, (short) 650 }),
    (7075.0, new short[3]{ (short) 750, (short) 400, (short) 550 }),
    (7030.0, new short[3]{ (short) 700, (short) 450, (short) 500 }),
    (6960.0, new short[3]{ (short) 650, (short) 400, (short) 300 }),
    (6910.0, new short[3]{ (short) 600, (short) 400, (short) 200 }),
    (6810.0, new short[3]{ (short) 550, (short) 400, (short) 150 }),
    (6750.0, new short[3]{ (short) 500, (short) 300, (short) 150 }),
    (6705.0, new short[3]{ (short) 450, (short) 200, (short) 0 }),
    (6655.0, new short[3]{ (short) 400, (short) 150, (short) 0 }),
    (6560.0, new short[3]{ (short) 350, (short) 100, (short) 0 }),
    (6495.0, new short[3]{ (short) 300, (short) 300, (short) -100 }),
    (6300.0, new short[3]{ (short) 250, (short) 150, (short) 0 }),
    (6220.0, new short[3]{ (short) 200, (short) 0, (short) -100 }),
    (6055.0, new short[3]{ (short) 150, (short) -50, (short) -100 }),
    (6000.0, new short[3]{ (short) 100, (short) -50, (short) -100 })
  };

  public TraceData()
  {
  }

  public TraceData(ushort count)
  {
    this.timestamp = DateTime.Now;
    this.length = count;
    this.samples = new short[(int) this.length];
    // Every sample starts at short.MinValue, the unset marker.
    for (int index = 0; (uint) index < (uint) this.length; ++index)
      this.samples[index] = short.MinValue;
  }

  public TraceData(ref short[] values, DateTime time)
  {
    this.timestamp = time;
    this.length = (ushort) values.Length;
    this.samples = new short[(int) this.length];
    // The caller's array is copied, so later changes to it do not reach this trace.
    Array.Copy((Array) values, (Array) this.samples, (int) this.length);
  }

  public float GetOffset() => (float) this.offset / 100f;

  public void SetOffset(float value) => this.offset = (short) Math.Round((double) (value * 100f));

  /// <summary>
  /// Computed through uint, so a zero length wraps to 65535.
  /// </summary>
  public ushort GetLastIndex() => (ushort) ((uint) this.length - 1U);

  public ushort GetLength() => this.length;

  public short[] GetSamples()
  {
    // Allocates the array on first use. It can still return null when the length is zero.
    this.EnsureSamples(true);
    return this.samples;
  }

  public void SetSamples(short[] values)
  {
    if (values == null)
    {
      this.samples = (short[]) null;
    }
    else
    {
      // A non-null array must match the length exactly, or the call throws.
      if (values.Length != (int) this.length)
        throw new ArgumentException(ObfuscatedStringCache.GetString(667386592));
      // Reuses the existing array when its size already matches.
      if (this.samples == null || this.samples.Length != (int) this.length)
        this.samples = new short[(int) this.length];
      // BlockCopy counts bytes, hence two per short.
      Buffer.BlockCopy((Array) values, 0, (Array) this.samples, 0, (int) this.length * 2);
    }
  }

  public DateTime GetTimestamp() => this.timestamp;

  public void SetTimestamp(DateTime value) => this.timestamp = value;

  public string FormatTimestamp() => this.timestamp.ToString(ObfuscatedStringCache.GetString(667386661));

  internal bool HasSamples() => this.samples != null;

  internal int GetSampleCount()
  {
    short[] values = this.samples;
    return values == null ? 0 : values.Length;
  }

  protected virtual bool EnsureSamples(bool create)
  {
    if (this.samples != null)
      return true;
    // Allocation happens only when create is set and the length is positive. Otherwise the method
    // reports false and samples stays null.
    if (create && this.length > (ushort) 0)
    {
      this.samples = new short[(int) this.length];
      for (int index = 0; (uint) index < (uint) this.length; ++index)
        this.samples[index] = short.MinValue;
      return true;
    }
    return false;
  }

  public bool HasPeak() => this.peakIndex >= 0;

  internal int GetPeakIndex() => this.peakIndex;

  internal void SetPeakIndex(int index) => this.peakIndex = index;

  internal ushort GetMarkerIndex() => this.markerIndex;

  internal void SetMarkerIndex(ushort index) => this.markerIndex = index;

  internal void ClearPeak()
  {
    this.peakIndex = -1;
    this.markerIndex = (ushort) 0;
  }

  public bool TryValidate(TraceSet traceSet, bool strict, out string error)
  {
    error = string.Empty;
    if (traceSet == null)
    {
      error = ObfuscatedStringCache.GetString(667386692);
      return false;
    }
    // Only SignalProfile instances are validated, by TraceSet.DecompressTrace. Any other trace
    // fails with an error message, as does a null trace set.
    SignalProfile profile = this as SignalProfile;
    if (profile != null)
      return traceSet.DecompressTrace(profile, strict, out error);
    error = ObfuscatedStringCache.GetString(667386741);
    return false;
  }

  public static short ApplyCorrection(double frequency, short value, TraceData.InputAttenuation input)
  {
    // Frequencies of 6000 or below are returned unchanged.
    if (frequency > 6000.0)
    {
      // The input must be one of the first three members, since each row holds three entries. For
      // example, 7100 with Attenuator_30dB skips the rows down to 7075 and adds 400.
      int index = (int) input;
      foreach ((double threshold, short[] corrections) in TraceData.correctionTable)
      {
        if (frequency >= threshold)
        {
          value += corrections[index];
          break;
        }
      }
    }
    return value;
  }

  public void AddOffset(short value)
  {
    short[] values = this.GetSamples();
    // The value is scaled to hundredths, so adding 3 raises every set sample and the stored offset
    // by 300. Unset samples are skipped, and results are clamped to the short range.
    int delta = (int) value * 100;
    for (int index = 0; index < values.Length; ++index)
    {
      if (values[index] != short.MinValue)
        values[index] = (short) Math.Max((int) short.MinValue + 1, Math.Min((int) short.MaxValue, values[index] + delta));
    }
    this.offset = (short) Math.Max((int) short.MinValue, Math.Min((int) short.MaxValue, this.offset + delta));
  }

  public void SetSample(ushort index, float value)
  {
    // Out-of-range indexes are ignored. The value is scaled and rounded, so -45.672 is stored as
    // -4567.
    if ((uint) index >= (uint) this.length)
      return;
    this.GetSamples()[(int) index] = (short) Math.Round((double) (value * 100f));
  }

  public void SetSampleRaw(ushort index, short value)
  {
    if ((uint) index >= (uint) this.length)
      return;
    this.GetSamples()[(int) index] = value;
  }

  public ushort FindMinIndex()
  {
    short[] values = this.GetSamples();
    ushort minIndex = 0;
    short minValue = short.MaxValue;
    for (ushort index = 0; index < this.length; ++index)
    {
      short value = values[(int) index];
      // The strict comparison keeps the first index on ties. Index 0 is returned if no value is
      // below short.MaxValue.
      if (value < minValue)
      {
        minValue = value;
        minIndex = index;
      }
    }
    return minIndex;
  }

  public ushort FindMaxIndex()
  {
    short[] values = this.GetSamples();
    ushort maxIndex = 0;
    short maxValue = short.MinValue;
    for (ushort index = 0; index < this.length; ++index)
    {
      short value = values[(int) index];
      // The strict comparison keeps the first maximum on ties.
      if (value > maxValue)
      {
        maxValue = value;
        maxIndex = index;
      }
    }
    return maxIndex;
  }

  public float GetMeanPower()
  {
    TraceData.SumAccumulator accumulator = new TraceData.SumAccumulator();
    accumulator.Samples = this.GetSamples();
    accumulator.Total = 0L;
    // Each worker sums its range into a thread-local long. Combine then adds that subtotal to
    // Total with Interlocked.Add, once per worker.
    Parallel.For<long>(0, (int) this.length, (Func<long>) (() => 0L), new Func<int, ParallelLoopState, long, long>(accumulator.Accumulate), new Action<long>(accumulator.Combine));
    // Dividing the raw sum by length times 100 gives the arithmetic mean of the dB values, not of
    // linear power. A zero length gives NaN.
    return (float) accumulator.Total / ((float) this.length * 100f);
  }

  public float GetMaxValue() => (float) this.GetSamples()[(int) this.FindMaxIndex()] / 100f;

  public float GetMinValue() => (float) this.GetSamples()[(int) this.FindMinIndex()] / 100f;

  public double GetTotalPower()
  {
    short[] values = this.GetSamples();
    double total = 0.0;
    for (int index = 0; index < (int) this.length; ++index)
      total += TraceData.DbToLinear((double) ((float) values[index] / 100f));
    // With no positive total, as for an empty trace, it reports -140 plus the offset.
    return total > 0.0 ? TraceData.LinearToDb(total) : (double) (-140f + (float) this.offset / 100f);
  }

  public void ClearSamples(ushort count)
  {
    TraceData.ClearWorker worker = new TraceData.ClearWorker();
    worker.Data = this.GetSamples();
    // Only the first count samples are reset, capped at the array length.
    int num = Math.Min(worker.Data.Length, (int) count);
    Parallel.For(0, num, new Action<int>(worker.ResetSample));
  }

  /// <summary>
  /// dBµV is dBm plus 107, so -30 dBm is 77 dBµV.
  /// </summary>
  public static double DbmToDbuV(double value) => value + 107.0;

  public static double DbuVToDbm(double value) => value - 107.0;

  public static double DbToLinear(double value) => Math.Pow(10.0, value / 10.0);

  /// <summary>
  /// Divides by 1000 because the dB value is relative to a milliwatt, so -30 dBm gives 1e-6 W.
  /// </summary>
  public static double DbmToWatts(double value) => TraceData.DbToLinear(value) / 1000.0;

  public static double LinearToDb(double value) => 10.0 * Math.Log10(value);

  /// <summary>
  /// Adds 30 to go from watts back to dBm, so 0.001 W gives 0 dBm.
  /// </summary>
  public static double WattsToDbm(double value) => 30.0 + TraceData.LinearToDb(value);

  public static double ConvertUnit(TraceData.AmplitudeUnit from, double value, TraceData.AmplitudeUnit to)
  {
    if (to == from)
      return value;
    switch (from)
    {
      case TraceData.AmplitudeUnit.Dbm:
        return to == TraceData.AmplitudeUnit.Dbuv ? TraceData.DbmToDbuV(value) : TraceData.DbmToWatts(value);
      case TraceData.AmplitudeUnit.Dbuv:
        return to == TraceData.AmplitudeUnit.Dbm ? TraceData.DbuVToDbm(value) : TraceData.DbmToWatts(TraceData.DbuVToDbm(value));
      // Any unit other than the two dB units is treated as watts and converted through dBm.
      default:
        return to == TraceData.AmplitudeUnit.Dbm ? TraceData.WattsToDbm(value) : TraceData.DbmToDbuV(TraceData.WattsToDbm(value));
    }
  }

  public static string GetUnitSymbol(TraceData.AmplitudeUnit unit) => unit == TraceData.AmplitudeUnit.Watt ? ObfuscatedStringCache.GetString(667386795) : ObfuscatedStringCache.GetString(667386812);

  public static string GetSiPrefix(ref double value)
  {
    string defaultPrefix = ObfuscatedStringCache.GetString(667386823);
    string prefix;
    // Picks the smallest power-of-1000 scale that brings the value to 0.5 or more and returns the
    // matching prefix string. For example, 2e-7 is below 5e-7, so it becomes 200 with the 1e9
    // scale, and 0.3 becomes 300. Values of 0.5 or more keep the default prefix. Zero and negative
    // values take the first branch.
    if (value < 5.0000000000000005E-22)
    {
      value *= 1E+24;
      prefix = ObfuscatedStringCache.GetString(667386827);
    }
    else if (value < 5.0000000000000002E-19)
    {
      value *= 1E+21;
      prefix = ObfuscatedStringCache.GetString(667386845);
    }
    else if (value < 5E-16)
    {
      value *= 1E+18;
      prefix = ObfuscatedStringCache.GetString(667386855);
    }
    else if (value < 5E-13)
    {
      value *= 1E+15;
      prefix = ObfuscatedStringCache.GetString(667386857);
    }
    else if (value < 5E-10)
    {
      value *= 1E+12;
      prefix = ObfuscatedStringCache.GetString(667386867);
    }
    else if (value < 5E-07)
    {
      value *= 1E+09;
      prefix = ObfuscatedStringCache.GetString(667386885);
    }
    else if (value < 0.0005)
    {
      value *= 1E+06;
      prefix = ObfuscatedStringCache.GetString(667386895);
    }
    else
    {
      prefix = defaultPrefix;
      if (value < 0.5)
      {
        value *= 1000.0;
        prefix = ObfuscatedStringCache.GetString(667386897);
      }
    }
    return prefix;
  }

  public static string GetUnitName(TraceData.AmplitudeUnit unit)
  {
    switch (unit)
    {
      case TraceData.AmplitudeUnit.Dbm:
        return ObfuscatedStringCache.GetString(667386907);
      case TraceData.AmplitudeUnit.Dbuv:
        return ObfuscatedStringCache.GetString(667386925);
      case TraceData.AmplitudeUnit.Watt:
        return ObfuscatedStringCache.GetString(667386928);
      default:
        return ObfuscatedStringCache.GetString(667386907);
    }
  }

  public enum AnalyzerMode
  {
    MODE_SPECTRUM_ANALYZER = 0,
    MODE_TRANSMITTER = 1,
    MODE_WIFI_ANALYZER = 2,
    MODE_TRACKING = 5,
    MODE_SNIFFER = 6,
    MODE_FIELD_METER = 8,
    MODE_POWER_METER = 10, // 0x0000000A
    MODE_ZERO_SPAN = 11, // 0x0000000B
    MODE_GEN_CW = 60, // 0x0000003C
    MODE_GEN_SWEEP_FREQ = 61, // 0x0000003D
    MODE_GEN_SWEEP_AMP = 62, // 0x0000003E
    MODE_NONE = 255, // 0x000000FF
  }

  public enum TraceType
  {
    NORMAL = 0,
    MAX = 1,
    AVG = 2,
    OVERWRITE = 3,
    MAX_HOLD = 4,
    MAX_HISTORICAL = 5,
    UNKNOWN = 255, // 0x000000FF
  }

  /// <summary>
  /// Holds the array and running total for GetMeanPower's parallel loop, so every worker delegate
  /// shares one object.
  /// </summary>
  private sealed class SumAccumulator
  {
    public short[] Samples;
    public long Total;

    public long Accumulate(int index, ParallelLoopState state, long subtotal) => subtotal + (long) this.Samples[index];

    public void Combine(long subtotal) => Interlocked.Add(ref this.Total, subtotal);
  }

  private sealed class ClearWorker
  {
    public short[] Data;

    /// <summary>
    /// Marks one sample unset. ClearSamples calls it once per index.
    /// </summary>
    public void ResetSample(int index) => this.Data[index] = short.MinValue;
  }

  /// <summary>
  /// Member order gives the column in each correctionTable row. Only the first three members have a
  /// column, and Total_Inputs counts the members before it.
  /// </summary>
  public enum InputAttenuation
  {
    Direct,
    Attenuator_30dB,
    LNA_25dB,
    Attenuator_60dB,
    LNA_12dB,
    Total_Inputs,
  }
}
