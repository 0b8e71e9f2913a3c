// Stand-in instrument (skeleton): opens a pseudo-terminal the program finds as a serial port, prints
// its name, and logs what the program sends as hex until stopped (Ctrl+C). The instrument's replies
// come later. Start the program with LD_PRELOAD=.../libptyserial.so so it can open the port.
using System;
using System.Threading;

public static class StandInDevice
{
    public static void Main()
    {
        using (var line = new PseudoTerminal())
        {
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            Console.WriteLine(line.PortName);
            var buffer = new byte[4096];
            while (!stop.WaitOne(0))
            {
                int count = line.Read(buffer, 200);
                if (count > 0)
                    Console.WriteLine("< " + BitConverter.ToString(buffer, 0, count).Replace('-', ' '));
            }
        }
    }
}
