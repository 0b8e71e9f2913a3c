/*
 * Stand-in for the update server behind SoftwareUpdateForm and AppEnvironment: a small HTTP server
 * on 127.0.0.1 that serves the files of one folder (update manifest, release-note preview image,
 * packages), each under its own file name; anything else is 404. The tests start it themselves;
 * alone it runs as
 *   mcs -out:UpdateServer.exe stubs/UpdateServer.cs && mono UpdateServer.exe FOLDER [PORT]
 * (port 8470 by default, the address that the UpdateServer setting in App.config names).
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

internal sealed class UpdateServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly string folder;

    public UpdateServer(string folder, int port)
    {
        this.folder = folder;
        Address = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(Address);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public string Address { get; }

    private void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            using (HttpListenerResponse response = context.Response)
            {
                string path = Path.Combine(folder, Path.GetFileName(Uri.UnescapeDataString(context.Request.Url.AbsolutePath)));
                if (!File.Exists(path))
                {
                    response.StatusCode = 404;
                    continue;
                }
                byte[] data = File.ReadAllBytes(path);
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
            }
        }
    }

    public void Dispose()
    {
        listener.Close();
    }

    public static void Main(string[] args)
    {
        using (new UpdateServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 8470))
        {
            Console.WriteLine("Serving " + args[0] + " on 127.0.0.1; Ctrl+C stops.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
