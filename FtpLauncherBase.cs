/*
 * The base FtpUploadLauncher builds on, and the FTP settings it reads (FtpSettings). CanLogIn tells
 * whether an FTP server answers a login with the given user and password, Log writes a log line,
 * launchArguments holds the command-line arguments the external program is started with. The
 * settings come from the program's configuration file (appSettings keys of the same names), empty
 * when absent.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Net;

internal abstract class FtpLauncherBase
{
    protected string launchArguments = string.Empty;

    protected bool CanLogIn(string server, string user, string password)
    {
        try
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(server);
            request.Method = WebRequestMethods.Ftp.PrintWorkingDirectory;
            request.Credentials = new NetworkCredential(user, password);
            request.Timeout = 5000;
            using (request.GetResponse())
            {
                return true;
            }
        }
        catch (Exception ex)
        {
            Log(server + ": " + ex.Message);
            return false;
        }
    }

    protected void Log(string message)
    {
        Trace.WriteLine(message);
    }
}

internal static class FtpSettings
{
    public static string FTPServerName = Setting("FTPServerName");
    public static string FTPUserName = Setting("FTPUserName");
    public static string FTPServerName2 = Setting("FTPServerName2");
    public static string FTPUserName2 = Setting("FTPUserName2");
    public static string FTPServerIP = Setting("FTPServerIP");
    public static string FTPServerIP2 = Setting("FTPServerIP2");

    private static string Setting(string name)
    {
        return ConfigurationManager.AppSettings[name] ?? string.Empty;
    }
}
