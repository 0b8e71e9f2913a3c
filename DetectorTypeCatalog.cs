/*
 * The alarm texts the controller shows with the GPS status: no alarm, a speed too low, and too
 * few satellites.
 */
internal static class DetectorTypeCatalog
{
    public static string GetNoAlarm()
    {
        return string.Empty;
    }

    public static string GetLowSpeedAlarm()
    {
        return "Low speed";
    }

    public static string GetLowSatelliteAlarm()
    {
        return "Low satellites";
    }
}
