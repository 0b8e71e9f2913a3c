// Stand-in instrument: plays the analyser on a pseudo-terminal. It reads the framed commands the
// controller sends (the frame prefix, one character holding the frame length, the command), keeps
// each command, and answers the way the controller's reply parser reads an instrument: on start
// and after the controller's stop command it reports its identity (model and firmware) and that
// its analyser and generator are ready. Like the system's driver for a USB serial device, it lists
// its port among the machine's serial devices in the registry while it runs. The strings it shares
// with the program (the registry's key and value names too) go through the program's own
// placeholder class, as the controller's do.
// It also takes the uploader's raw data blocks (length, marker, checksum, address, data): it checks
// each block's checksum as the uploader computes it, keeps the data at the block's address (two bytes
// an address unless the uploader's "M" command switched to byte addresses, until its "E"), answers a
// good block with "ODP" and the address, and a bad one with nothing. A closing block whose checksum of
// the whole image matches gives "!OP" with the number of blocks, and the bounds of the memory it holds
// ("!SO" lowest, "!SI" highest address). After the restart command "R" it reports its identity again.
using System;
using System.Collections.Generic;
using System.Linq;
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

    private readonly SortedDictionary<int, byte> memory = new SortedDictionary<int, byte>();

    private bool byteAddressed;

    private uint imageChecksum;

    private byte imageCounter;

    private int imageBlocks;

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

    /// <summary>The bytes held from address on, as far as they were written.</summary>
    public byte[] ReadMemory(int address, int count)
    {
        lock (memory)
        {
            var bytes = new List<byte>();
            for (byte value; bytes.Count < count && memory.TryGetValue(address + bytes.Count, out value);)
            {
                bytes.Add(value);
            }
            return bytes.ToArray();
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
            while (true)
            {
                int blockLength = BlockLength();
                if (blockLength > 0)
                {
                    if (pending.Length < blockLength)
                    {
                        break;
                    }
                    Program(Latin1.GetBytes(pending.Substring(0, blockLength)));
                    pending = pending.Substring(blockLength);
                    continue;
                }
                string command = TakeCommand();
                if (command == null)
                {
                    break;
                }
                lock (commands)
                {
                    commands.Add(command);
                }
                if (command == StringTable.Get(429679909))
                {
                    ReportIdentity();
                }
                else if (command.StartsWith("M") || command.StartsWith("E"))
                {
                    byteAddressed = command.StartsWith("M");
                }
                else if (command == "R")
                {
                    ReportIdentity();
                }
            }
        }
    }

    /// <summary>
    /// The length of the raw block that begins what was received (bytes 0-1, with 1 for data or 2 for
    /// the closing block in byte 3), or 0 where a framed command or too little stands.
    /// </summary>
    private int BlockLength()
    {
        if (pending.Length < 4 || pending.StartsWith(StringTable.Get(429681548), StringComparison.Ordinal)
            || (pending[3] != 1 && pending[3] != 2))
        {
            return 0;
        }
        int length = pending[0] * 0x100 + pending[1];
        return length >= 10 ? length : 0;
    }

    /// <summary>Checks one raw block and keeps its data, or ends the image on the closing block.</summary>
    private void Program(byte[] block)
    {
        int expected = block[4] * 0x100 + block[5];
        block[4] = 0;
        block[5] = 0;
        ushort sum = 0;
        for (int i = 0; i < block.Length; i++)
        {
            sum += (ushort)((byte)i ^ block[i]);
        }
        if (sum != expected)
        {
            return;
        }
        // The block's address, or in the closing block the checksum of the whole image.
        uint address = (uint)(block[6] << 24 | block[7] << 16 | block[8] << 8 | block[9]);
        if (block[3] == 2)
        {
            if (address == imageChecksum && imageBlocks > 0)
            {
                Send("!OP:" + imageBlocks.ToString("X2"));
                lock (memory)
                {
                    Send("!SO" + ((ushort)memory.Keys.First()).ToString("X4"));
                    Send("!SI" + ((ushort)memory.Keys.Last()).ToString("X4"));
                }
            }
            imageChecksum = 0;
            imageCounter = 0;
            imageBlocks = 0;
            return;
        }
        int start = (int)address * (byteAddressed ? 1 : 2);
        lock (memory)
        {
            for (int i = 10; i < block.Length; i++)
            {
                memory[start + i - 10] = block[i];
            }
        }
        foreach (byte value in block)
        {
            imageChecksum += (uint)(imageCounter++ ^ value);
        }
        imageBlocks++;
        Send("ODP:" + address.ToString("X8"));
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
