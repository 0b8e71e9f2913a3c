/*
 * The kinds of log line LogMessageFormatter writes a prefix for. The numbers are those of the
 * same kinds in 004's StatusMessages (Code0 to Code36, which has no kind for 12 or 21).
 */
internal enum MessageKind
{
    General = 0,
    Info = 1,
    InfoDetail = 2,
    Notice = 3,
    Warning = 4,
    Error = 5,
    Fatal = 6,
    SendStart = 7,
    SendData = 8,
    SendEnd = 9,
    Debug = 10,
    Trace = 11,
    Receive = 13,
    Connect = 14,
    TransferStart = 15,
    TransferProgress = 16,
    TransferEnd = 17,
    SendRetry = 18,
    SendAbort = 19,
    Disconnect = 20,
    Timeout = 22,
    Status = 23,
    Result = 24,
    VerifyStart = 25,
    VerifyEnd = 26,
    UploadProgress = 27,
    UploadStart = 28,
    UploadEnd = 29,
    UploadFailed = 30,
    UploadComplete = 31,
    Reset = 32,
    UploadSkipped = 33,
    Version = 34,
    Summary = 35,
    Unknown = 36
}
