/*
 * The kinds of legacy recording file a BoundedRecordList is read from or written as, stored as a
 * u16 in the file. Normal (1) and PowerMeter (2) are the values the recording code writes and tests.
 */
internal partial class BoundedRecordList
{
    public enum FileVersion : ushort
    {
        Legacy = 0,
        Normal = 1,
        PowerMeter = 2,
        ZeroSpan = 3,
        Current = 5,
        Success = 6,
        SignatureError = 7
    }
}
