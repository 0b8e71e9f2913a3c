/*
 * Enums the instrument controller uses and does not declare.
 */

/// <summary>
/// How the instrument is linked: by radio, or by one of the two audio links. Replies name the
/// same states LINK_2, LINK_5 and LINK_OTHER.
/// </summary>
internal enum LinkStatus
{
    ConnectionMode_RF,
    ConnectionMode_Audio_49Khz,
    ConnectionMode_Audio_6Mhz,
    LINK_2 = ConnectionMode_Audio_49Khz,
    LINK_5 = ConnectionMode_Audio_6Mhz,
    LINK_OTHER = ConnectionMode_RF
}

/// <summary>The scan mode a sniffer reply reports.</summary>
internal enum ScanState
{
    NORM,
    QUICK,
    INV
}

/// <summary>
/// The calibration stage, 0 to 9: it indexes the controller's ten-entry frequency and code tables.
/// </summary>
internal enum CalibrationMode
{
    MapStageFinetune = 0
}

/// <summary>The cached range flags' value when no range is set.</summary>
internal enum CachedFlag
{
    NA_MAX
}

/// <summary>The starting register of a CRC-16 computation.</summary>
internal enum HashSeed : ushort
{
    Custom = 0xFFFF
}
