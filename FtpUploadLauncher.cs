/*
 * Checks FTP reachability, then launches an external program. Four server and user pairs are tried
 * as a fallback chain, and failures are logged and shown only in interactive mode.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

internal sealed class FtpUploadLauncher : FtpLauncherBase
{
    public FtpUploadLauncher() { }

    /// <summary>
    /// The &amp;&amp; chain stops at the first pair that logs in, so later servers are tried only
    /// when earlier ones fail.
    /// </summary>
    public bool CheckServersAndStart(bool interactive)
    {
        bool result = true;
        if (interactive) Application.DoEvents();
        try
        {
            if (!CanLogIn(FtpSettings.FTPServerName, FtpSettings.FTPUserName, ObfuscatedStringCache.GetString(667414273)) &&
                !CanLogIn(FtpSettings.FTPServerName2, FtpSettings.FTPUserName2, ObfuscatedStringCache.GetString(667414273)) &&
                !CanLogIn(ObfuscatedStringCache.GetString(667414334) + FtpSettings.FTPServerIP, FtpSettings.FTPUserName, ObfuscatedStringCache.GetString(667414273)) &&
                !CanLogIn(ObfuscatedStringCache.GetString(667414334) + FtpSettings.FTPServerIP2, FtpSettings.FTPUserName2, ObfuscatedStringCache.GetString(667414273)))
            {
                string msg = ObfuscatedStringCache.GetString(667375794);
                Log(msg);
                if (interactive) CodeImageRenderer.ShowMessage(msg, null, ObfuscatedStringCache.GetString(667375228), MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, default(LayoutForm.DialogOptions));
                result = false;
            }
        }
        catch { }
        // An exception during the checks is swallowed and leaves result true, so the program still
        // starts.
        if (result)
        {
            result = StartExternalProgram(interactive);
            // In non-interactive mode the method reports true even if starting the program failed.
            if (!interactive) result = true;
        }
        return result;
    }

    /// <summary>
    /// Looks for the program next to the executing assembly first, then under Program Files (x86).
    /// It starts the program with launchArguments, and returns false if neither path exists or an
    /// exception occurs.
    /// </summary>
    public bool StartExternalProgram(bool interactive)
    {
        bool result = true;
        try
        {
            bool exist = false;
            string pp = System.Reflection.Assembly.GetExecutingAssembly().Location;
            pp = Path.GetDirectoryName(pp);
            pp = pp + ObfuscatedStringCache.GetString(667375889);
            exist = File.Exists(pp);
            if (!exist)
            {
                pp = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + ObfuscatedStringCache.GetString(667375913);
                exist = File.Exists(pp);
            }

            if (exist)
            {
                Log(ObfuscatedStringCache.GetString(667375967) + pp);
                Process.Start(pp, launchArguments);
                Log(ObfuscatedStringCache.GetString(667375982));
            }
            else
            {
                Log(ObfuscatedStringCache.GetString(667376031));
                result = false;
            }
        }
        catch (Exception ex)
        {
            if (interactive) CodeImageRenderer.ShowMessage(ObfuscatedStringCache.GetString(667376049), null, ObfuscatedStringCache.GetString(667375228), MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, default(LayoutForm.DialogOptions));
            Log(ObfuscatedStringCache.GetString(667407858) + ex.ToString());
            result = false;
        }
        return result;
    }
}
