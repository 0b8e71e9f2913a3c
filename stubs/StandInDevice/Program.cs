// Stand-in instrument program: plays the analyser (Instrument) on a pseudo-terminal that the program
// finds as a serial port, prints the port's name, and prints each command the program sends until
// stopped (Ctrl+C). Start the program with LD_PRELOAD=.../libptyserial.so so it can open the port.
using System;
using System.Threading;

public static class StandInDevice
{
    public static void Main()
    {
        using (var instrument = new Instrument("061", "03.31"))
        {
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            Console.WriteLine(instrument.PortName);
            int shown = 0;
            while (!stop.WaitOne(200))
            {
                string[] commands = instrument.GetCommands();
                for (; shown < commands.Length; shown++)
                {
                    Console.WriteLine("< " + commands[shown]);
                }
            }
        }
    }
}
