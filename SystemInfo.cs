/*
 * What the firmware uploader window asks about the machine it runs on and the instrument it
 * found: whether this machine is an endurance target, the authorisation file it must hold, and the
 * device acceptance check. The instrument's identity cannot be verified here (no key or identity
 * source is in the sources), so the acceptance check refuses every device, and no charger matches.
 */
using System.IO;

internal static class SystemInfo
{
    private const string EnduranceLauncherPath = @"C:\Program Files (x86)\Endurance Util\Launch_Endurance_Util.bat";

    /// <summary>An endurance target is a machine with the endurance utility the window starts after an upload.</summary>
    public static bool f_isEnduranceMode()
    {
        return File.Exists(EnduranceLauncherPath);
    }

    /// <summary>The file, in the temp folder, whose third line must say AUTHORIZED.</summary>
    public static string f_enAuthorizationFileName()
    {
        return "CPFWUploader.auth";
    }

    /// <summary>No charger identity is known here, so none matches.</summary>
    public static bool f_isMatchCharger()
    {
        return false;
    }

    /// <summary>Device authentication from its name and identity bytes: nothing can verify them here, so it refuses.</summary>
    public static bool f_ssDeviceIsAcceptable(string deviceName, byte[] secondary, byte[] primary)
    {
        return false;
    }

    /// <summary>Whether the run's log file is already in place (else the window reports it as created).</summary>
    public static bool f_isBLDebugModFile(string logPath, string content)
    {
        return File.Exists(logPath);
    }
}
