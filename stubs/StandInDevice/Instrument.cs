// Stand-in instrument: plays the analyser on a pseudo-terminal. It reads the framed commands the
// controller sends (the frame prefix, one character holding the frame length, the command), keeps
// each command, and answers the way the controller's reply parser reads an instrument: on start
// and after the controller's stop command it reports its identity (model and firmware) and that
// its analyser and generator are ready. Like the system's driver for a USB serial device, it lists
// its port among the machine's serial devices in the registry while it runs. The strings it shares
// with the program (the registry's key and value names too) go through the program's own
// placeholder class, as the controller's do.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Microsoft.Win32;

public sealed class Instrument : IDisposable
{
    private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

    private readonly PseudoTerminal line = new PseudoTerminal();

    private readonly List<string> commands = new List<string>();

    private readonly Thread reader;

    private readonly string model;

    private readonly string firmware;

    private volatile bool running = true;

    private string pending = string.Empty;

    private readonly string deviceKey;

    /// <param name="model">The model number as three digits, e.g. "061".</param>
    /// <param name="firmware">The firmware version as five characters, e.g. "03.31".</param>
    public Instrument(string model, string firmware)
    {
        this.model = model;
        this.firmware = firmware;
        deviceKey = StringTable.nlv(429683585) + "\\" + System.IO.Path.GetFileName(line.PortName);
        using (RegistryKey device = Registry.LocalMachine.CreateSubKey(deviceKey))
        {
            device.SetValue(StringTable.nlv(429683461), "Stand-in instrument");
            using (RegistryKey settings = device.CreateSubKey(StringTable.nlv(429683536)))
            {
                settings.SetValue(StringTable.nlv(429683576), line.PortName);
            }
        }
        reader = new Thread(Run) { IsBackground = true };
        reader.Start();
        ReportIdentity();
    }

    /// <summary>The serial port name the program opens.</summary>
    public string PortName
    {
        get { return line.PortName; }
    }

    /// <summary>The commands received so far, in order, without their framing.</summary>
    public string[] GetCommands()
    {
        lock (commands)
        {
            return commands.ToArray();
        }
    }

    /// <summary>Sends one reply line, as the instrument ends its text lines (CR LF).</summary>
    public void Send(string reply)
    {
        line.Write(Latin1.GetBytes(reply + "\r\n"));
    }

    public void Dispose()
    {
        running = false;
        reader.Join(1000);
        Registry.LocalMachine.DeleteSubKeyTree(deviceKey, false);
        line.Dispose();
    }

    private void ReportIdentity()
    {
        Send("!QSA0:" + model + ":000:" + firmware);
        Send("!SASS1");
        Send("!SAGS1");
    }

    private void Run()
    {
        var buffer = new byte[4096];
        while (running)
        {
            int count = line.Read(buffer, 100);
            if (count <= 0)
            {
                continue;
            }
            pending += Latin1.GetString(buffer, 0, count);
            string command;
            while ((command = TakeCommand()) != null)
            {
                lock (commands)
                {
                    commands.Add(command);
                }
                if (command == StringTable.Get(429679909))
                {
                    ReportIdentity();
                }
            }
        }
    }

    /// <summary>The next complete framed command, or null while none is complete.</summary>
    private string TakeCommand()
    {
        string prefix = StringTable.Get(429681548);
        int start = pending.IndexOf(prefix, StringComparison.Ordinal);
        if (start < 0 || pending.Length < start + prefix.Length + 1)
        {
            return null;
        }
        int length = pending[start + prefix.Length] - 2;
        int body = start + prefix.Length + 1;
        if (pending.Length < body + length)
        {
            return null;
        }
        string command = pending.Substring(body, length);
        pending = pending.Substring(body + length);
        return command;
    }
}
