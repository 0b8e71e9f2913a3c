/*
 * Enums of TraceData that its other part uses and does not declare.
 */
internal partial class TraceData
{
    /// <summary>The units a level can be shown in.</summary>
    public enum AmplitudeUnit
    {
        Dbm,
        Dbuv,
        Watt,
        DBM = Dbm,
        DBUV = Dbuv,
        WATT = Watt,
        PEAK_POWER = Dbm,
        AVERAGE_POWER = Dbuv,
        RMS_POWER = Watt,
        /// <summary>The controller's input path setting for "leave as it is", kept with the units.</summary>
        CHANGE_NONE
    }

    /// <summary>
    /// The trace kinds of a sweep history, in the order of the chart's trace rows: the live trace,
    /// the average, the maximum, the minimum over the history depth, and the max-hold.
    /// </summary>
    public enum Mode
    {
        NORMAL = 0,
        MINIMUM = 1,
        PEAK = 2,
        MAXIMUM = 3,
        AVERAGE = 4,
        /// <summary>The live trace, as the controller's band-power code names it.</summary>
        REALTIME = NORMAL
    }

    /// <summary>Where the chart's sweeps come from; the default is the live device.</summary>
    public enum Alignment
    {
        MAIN_SUBORDINATE_DEVICE = 0
    }

    /// <summary>The modulation of the signal generator, as the device's frames number it.</summary>
    public enum ModulationMode
    {
        MODULATION_NONE = 0
    }

    /// <summary>
    /// The power-meter mode, as the device's frames number it; MEASURE_NONE takes single readings
    /// in place of captures.
    /// </summary>
    public enum MotionMode
    {
        MEASURE_NONE = 0
    }

    /// <summary>The zero-span mode, numbered as MotionMode is.</summary>
    public enum DirectionMode
    {
        MEASURE_NONE = 0
    }
}
