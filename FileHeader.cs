/*
 * The descriptive header of a sweep recording: the texts and the sweep layout that TraceSet hands
 * to the RFESB writer and gets back from its reader. TraceSet and the RFESB code name the same
 * values differently (Title and ModelText, Notes and GpsCoord, HasMetadata and HasSwpx, ...);
 * each pair here is one value under two names, so what one side sets the other reads.
 */
internal sealed class FileHeader
{
    /// <summary>The instrument's report text.</summary>
    public string ModelText;

    /// <summary>The sweep configuration text; MountController calls it ConfigText.</summary>
    public string ConfigurationText;

    public string GpsCoord;

    public string GpsSat;

    public string SerialNumber;

    public string FirmwareVersion;

    /// <summary>4 for standard-length traces, 1 otherwise.</summary>
    public ushort FileDataType;

    public ushort SampleCount;

    public ushort TraceCount;

    public float Start;

    public float Step;

    public TimeBase TimeBase;

    public AcquisitionMode AcquisitionMode;

    public ulong TimestampNanos;

    /// <summary>Whether per-sweep metadata (times, positions) is stored beside the samples.</summary>
    public bool HasSwpx;

    public CompressionMode2 SwpxMode;

    public string Title
    {
        get { return ModelText; }
        set { ModelText = value; }
    }

    public string Description
    {
        get { return ConfigurationText; }
        set { ConfigurationText = value; }
    }

    public string ConfigText
    {
        get { return ConfigurationText; }
        set { ConfigurationText = value; }
    }

    public string Notes
    {
        get { return GpsCoord; }
        set { GpsCoord = value; }
    }

    public string PositionInfo
    {
        get { return GpsSat; }
        set { GpsSat = value; }
    }

    public string UserField1
    {
        get { return SerialNumber; }
        set { SerialNumber = value; }
    }

    public string UserField2
    {
        get { return FirmwareVersion; }
        set { FirmwareVersion = value; }
    }

    public ushort FormatFlags
    {
        get { return FileDataType; }
        set { FileDataType = value; }
    }

    public ushort PointCount
    {
        get { return SampleCount; }
        set { SampleCount = value; }
    }

    public float StartValue
    {
        get { return Start; }
        set { Start = value; }
    }

    public float StepValue
    {
        get { return Step; }
        set { Step = value; }
    }

    public bool HasMetadata
    {
        get { return HasSwpx; }
        set { HasSwpx = value; }
    }

    public CompressionMode2 Compression
    {
        get { return SwpxMode; }
        set { SwpxMode = value; }
    }
}
