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

internal sealed class FtpUploadLauncher : cko
{
    public FtpUploadLauncher() { }

    public bool CheckServersAndStart(bool interactive)
    {
        bool result = true;
        if (interactive) Application.DoEvents();
        try
        {
            if (!aeop(aeoc.FTPServerName, aeoc.FTPUserName, ObfuscatedStringCache.GetString(667414273)) &&
                !aeop(aeoc.FTPServerName2, aeoc.FTPUserName2, ObfuscatedStringCache.GetString(667414273)) &&
                !aeop(ObfuscatedStringCache.GetString(667414334) + aeoc.FTPServerIP, aeoc.FTPUserName, ObfuscatedStringCache.GetString(667414273)) &&
                !aeop(ObfuscatedStringCache.GetString(667414334) + aeoc.FTPServerIP2, aeoc.FTPUserName2, ObfuscatedStringCache.GetString(667414273)))
            {
                string msg = ObfuscatedStringCache.GetString(667375794);
                aeol(msg);
                if (interactive) CodeImageRenderer.pty(msg, null, ObfuscatedStringCache.GetString(667375228), MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, default(LayoutForm.DialogOptions));
                result = false;
            }
        }
        catch { }
        if (result)
        {
            result = StartExternalProgram(interactive);
            if (!interactive) result = true;
        }
        return result;
    }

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
                aeol(ObfuscatedStringCache.GetString(667375967) + pp);
                Process.Start(pp, aeob);
                aeol(ObfuscatedStringCache.GetString(667375982));
            }
            else
            {
                aeol(ObfuscatedStringCache.GetString(667376031));
                result = false;
            }
        }
        catch (Exception ex)
        {
            if (interactive) CodeImageRenderer.pty(ObfuscatedStringCache.GetString(667376049), null, ObfuscatedStringCache.GetString(667375228), MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, default(LayoutForm.DialogOptions));
            aeol(ObfuscatedStringCache.GetString(667407858) + ex.ToString());
            result = false;
        }
        return result;
    }
}
