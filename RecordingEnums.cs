/*
 * The codes that the RFESB recording stores in its headers. Zero is left unnamed where the file
 * code reads zero as "unset".
 */

/// <summary>How the sweep times of a recording are counted.</summary>
internal enum TimeBase : uint
{
    Nanoseconds = 1,
    Standard = 2,
    Extended = 3
}

/// <summary>How the sweeps of a recording were taken.</summary>
internal enum AcquisitionMode : uint
{
    Gc = 1,
    Se = 2,
    HasPerSweepMeta = 3
}

/// <summary>Layout of a tile's sample data; 4 bytes wide, as the 32-byte tile entries need.</summary>
internal enum SampleFormat : uint
{
    /// <summary>The "SBM0" block of int16 samples, in hundredths of a dB.</summary>
    SBM0_DEF_SWEEP = 0x304D4253
}

/// <summary>Where a tile's data goes besides the file.</summary>
internal enum DataSink : uint
{
    None = 0
}

/// <summary>How the per-sweep metadata is compressed.</summary>
internal enum CompressionMode2 : ushort
{
    DeltaSplitDeflate = 1
}
