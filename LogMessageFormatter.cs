internal sealed partial class LogMessageFormatter
{
    /// <summary>
    /// Holds no state; all the work is done by the static FormatMessage.
    /// </summary>
    public LogMessageFormatter()
    {  }

    /// <summary>
    /// Builds a log-line prefix as leading text, then the current time, then trailing text, with
    /// both pieces looked up in the string cache by message kind. Many kinds share one of the two
    /// pieces and differ only in the other, so changing a shared cache entry changes every kind
    /// below that uses it.
    /// </summary>
    public static string FormatMessage(MessageKind kind)
    {
        string result;
        // The time is read once per call from DateTime.Now, so it is local time. The format is
        // applied with the current culture because no provider is given.
        string text = System.DateTime.Now.ToString(ObfuscatedStringCache.GetString(667395208));
        result = string.Empty;
        // Every branch below, including default, overwrites result.
        switch (kind)
        {
            // General, Unknown and the default branch use the same pair of pieces. Any kind not
            // listed, including a value cast from an undefined integer, is therefore written
            // exactly like General.
            case MessageKind.General:
            case MessageKind.Unknown:
                result = ObfuscatedStringCache.GetString(667395234) + text + ObfuscatedStringCache.GetString(667395270);
                break;
            // Notice through Trace differ only in the leading piece. They share one trailing piece
            // with TransferEnd, VerifyEnd and UploadProgress.
            case MessageKind.Notice:
                result = ObfuscatedStringCache.GetString(667395273) + text + ObfuscatedStringCache.GetString(667395309);
                break;
            case MessageKind.Info:
                result = ObfuscatedStringCache.GetString(667395312) + text + ObfuscatedStringCache.GetString(667395309);
                break;
            case MessageKind.Warning:
                result = ObfuscatedStringCache.GetString(667395351) + text + ObfuscatedStringCache.GetString(667395309);
                break;
            case MessageKind.Error:
                result = ObfuscatedStringCache.GetString(667395378) + text + ObfuscatedStringCache.GetString(667395309);
                break;
            case MessageKind.Fatal:
                result = ObfuscatedStringCache.GetString(667395409) + text + ObfuscatedStringCache.GetString(667395309);
                break;
            case MessageKind.Debug:
                result = ObfuscatedStringCache.GetString(667395445) + text + ObfuscatedStringCache.GetString(667395309);
                break;
            case MessageKind.Trace:
                result = ObfuscatedStringCache.GetString(667395476) + text + ObfuscatedStringCache.GetString(667395309);
                break;
            // InfoDetail reuses Info's leading piece and changes only the trailing one.
            case MessageKind.InfoDetail:
                result = ObfuscatedStringCache.GetString(667395312) + text + ObfuscatedStringCache.GetString(667395497);
                break;
            // The Send kinds share a trailing piece with TransferProgress, VerifyStart,
            // UploadStart and Reset; SendEnd is the only Send kind with its own trailing piece.
            case MessageKind.SendStart:
                result = ObfuscatedStringCache.GetString(667395516) + text + ObfuscatedStringCache.GetString(667395544);
                break;
            case MessageKind.SendRetry:
                result = ObfuscatedStringCache.GetString(667395555) + text + ObfuscatedStringCache.GetString(667395544);
                break;
            case MessageKind.SendAbort:
                result = ObfuscatedStringCache.GetString(667395584) + text + ObfuscatedStringCache.GetString(667395544);
                break;
            case MessageKind.SendData:
                result = ObfuscatedStringCache.GetString(667395616) + text + ObfuscatedStringCache.GetString(667395544);
                break;
            case MessageKind.SendEnd:
                result = ObfuscatedStringCache.GetString(667395650) + text + ObfuscatedStringCache.GetString(667395686);
                break;
            case MessageKind.Receive:
                result = ObfuscatedStringCache.GetString(667395689) + text + ObfuscatedStringCache.GetString(667395715);
                break;
            // The three Transfer kinds share a leading piece and are told apart only by the
            // trailing one.
            case MessageKind.TransferProgress:
                result = ObfuscatedStringCache.GetString(667395730) + text + ObfuscatedStringCache.GetString(667395544);
                break;
            case MessageKind.TransferStart:
                result = ObfuscatedStringCache.GetString(667395730) + text + ObfuscatedStringCache.GetString(667395752);
                break;
            case MessageKind.TransferEnd:
                result = ObfuscatedStringCache.GetString(667395730) + text + ObfuscatedStringCache.GetString(667395309);
                break;
            // Connect, Disconnect, Timeout and Receive each use a pair of pieces that no other
            // kind shares.
            case MessageKind.Connect:
                result = ObfuscatedStringCache.GetString(667395763) + text + ObfuscatedStringCache.GetString(667395796);
                break;
            case MessageKind.Disconnect:
                result = ObfuscatedStringCache.GetString(667395807) + text + ObfuscatedStringCache.GetString(667395825);
                break;
            case MessageKind.Timeout:
                result = ObfuscatedStringCache.GetString(667395842) + text + ObfuscatedStringCache.GetString(667395876);
                break;
            case MessageKind.Status:
                // Status and Result reuse General's trailing piece.
                result = ObfuscatedStringCache.GetString(667395887) + text + ObfuscatedStringCache.GetString(667395270);
                break;
            case MessageKind.Result:
                result = ObfuscatedStringCache.GetString(667395912) + text + ObfuscatedStringCache.GetString(667395270);
                break;
            // The Verify and Upload kinds follow the same scheme: one leading piece per group,
            // with the trailing piece marking the stage.
            case MessageKind.VerifyStart:
                result = ObfuscatedStringCache.GetString(667395951) + text + ObfuscatedStringCache.GetString(667395544);
                break;
            case MessageKind.VerifyEnd:
                result = ObfuscatedStringCache.GetString(667395951) + text + ObfuscatedStringCache.GetString(667395309);
                break;
            case MessageKind.UploadStart:
                result = ObfuscatedStringCache.GetString(667395977) + text + ObfuscatedStringCache.GetString(667395544);
                break;
            case MessageKind.UploadProgress:
                result = ObfuscatedStringCache.GetString(667395977) + text + ObfuscatedStringCache.GetString(667395309);
                break;
            case MessageKind.UploadEnd:
                result = ObfuscatedStringCache.GetString(667395977) + text + ObfuscatedStringCache.GetString(667396003);
                break;
            case MessageKind.UploadFailed:
                result = ObfuscatedStringCache.GetString(667395977) + text + ObfuscatedStringCache.GetString(667396022);
                break;
            case MessageKind.UploadSkipped:
                result = ObfuscatedStringCache.GetString(667395977) + text + ObfuscatedStringCache.GetString(667396025);
                break;
            // UploadComplete has its own leading piece but the same trailing piece as UploadEnd.
            case MessageKind.UploadComplete:
                result = ObfuscatedStringCache.GetString(667396045) + text + ObfuscatedStringCache.GetString(667396003);
                break;
            case MessageKind.Reset:
                result = ObfuscatedStringCache.GetString(667396070) + text + ObfuscatedStringCache.GetString(667395544);
                break;
            // Version and Summary each use a trailing piece that no other kind uses.
            case MessageKind.Version:
                result = ObfuscatedStringCache.GetString(667396083) + text + ObfuscatedStringCache.GetString(667409231);
                break;
            case MessageKind.Summary:
                result = ObfuscatedStringCache.GetString(667396115) + text + ObfuscatedStringCache.GetString(667396147);
                break;
            default:
                result = ObfuscatedStringCache.GetString(667395234) + text + ObfuscatedStringCache.GetString(667395270);
                break;
        }
        string str = result;
        return str;
    }
}
