using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

public class FtpUploadLauncherTests
{
    // A stand-in FTP server on this machine that accepts one login (user "probe") per connection
    // and answers the working-directory query.
    private static TcpListener StartFtpServer()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (var reader = new StreamReader(client.GetStream()))
                    using (var writer = new StreamWriter(client.GetStream()) { NewLine = "\r\n", AutoFlush = true })
                    {
                        writer.WriteLine("220 ready");
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            string verb = line.Split(' ')[0].ToUpperInvariant();
                            if (verb == "USER") writer.WriteLine(line == "USER probe" ? "331 password" : "530 unknown user");
                            else if (verb == "PASS") writer.WriteLine("230 logged in");
                            else if (verb == "PWD") writer.WriteLine("257 \"/\"");
                            else if (verb == "QUIT") { writer.WriteLine("221 bye"); break; }
                            else writer.WriteLine("200 ok");
                        }
                    }
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
        return listener;
    }

    [Fact]
    public void ServerCheckPassesWhenAServerTakesTheLoginAndFailsWhenNoneDoes()
    {
        TcpListener server = StartFtpServer();
        try
        {
            string address = "ftp://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + "/";
            FtpSettings.FTPServerName = address;
            FtpSettings.FTPServerName2 = address;
            FtpSettings.FTPUserName = "nobody";
            FtpSettings.FTPUserName2 = "nobody";
            Assert.False(new FtpUploadLauncher().CheckServersAndStart(false));

            FtpSettings.FTPUserName2 = "probe";
            // The second server takes the login; the external program is not installed here, which
            // a non-interactive run does not count as a failure.
            Assert.True(new FtpUploadLauncher().CheckServersAndStart(false));
            Assert.False(new FtpUploadLauncher().StartExternalProgram(false));
        }
        finally
        {
            server.Stop();
        }
    }
}
