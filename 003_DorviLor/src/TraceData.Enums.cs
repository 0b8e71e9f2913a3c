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
        Watt
    }
}
