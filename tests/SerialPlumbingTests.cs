using System;
using System.Collections.Generic;
using System.IO.Ports;
using Xunit;

public class SerialPlumbingTests
{
    // Raw bytes both ways, line-control and flow-control bytes among them, at the instrument's 1,250,000 baud.
    [Fact]
    public void SerialPortTalksToThePseudoTerminalAtTheInstrumentRate()
    {
        var sent = new byte[] { (byte)'#', 0x04, 0x00, 0x0D, 0x0A, 0x11, 0x13, 0x03, 0xFF };
        using (var line = new PseudoTerminal())
        using (var port = new SerialPort(line.PortName, 1250000) { ReadTimeout = 2000 })
        {
            Assert.Contains(line.PortName, SerialPort.GetPortNames());
            port.Open();
            port.Write(sent, 0, sent.Length);
            var received = new List<byte>();
            var buffer = new byte[64];
            for (int n; received.Count < sent.Length && (n = line.Read(buffer, 2000)) > 0;)
                received.AddRange(new ArraySegment<byte>(buffer, 0, n));
            Assert.Equal(sent, received.ToArray());

            line.Write(sent);
            var back = new byte[sent.Length];
            for (int done = 0; done < back.Length;)
                done += port.Read(back, done, back.Length - done);
            Assert.Equal(sent, back);
        }
    }
}
