// Stand-in helper: the serial line of the stand-in instrument. Opens a pseudo-terminal pair through
// libc, puts it in raw mode and links /dev/ttyUSB<n> (the first free n) to its slave side, so the
// program lists and opens it as a serial port (run the program with the LD_PRELOAD library
// stubs/native/libptyserial.so, which answers the serial ioctls a pseudo-terminal lacks). The
// instrument reads and writes the master side. Making the link in /dev needs root.
using System;
using System.IO;
using System.Runtime.InteropServices;

public sealed class PseudoTerminal : IDisposable
{
    private const int O_RDWR = 2, O_NOCTTY = 0x100, TCSANOW = 0, EEXIST = 17, EINTR = 4;
    private const short POLLIN = 1;

    private int master = -1, slave = -1;

    /// <summary>The pseudo-terminal's slave device, e.g. /dev/pts/3.</summary>
    public string SlavePath { get; }

    /// <summary>The port name the program opens: the link to the slave, e.g. /dev/ttyUSB0.</summary>
    public string PortName { get; }

    public PseudoTerminal()
    {
        master = posix_openpt(O_RDWR | O_NOCTTY);
        if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            Fail("posix_openpt");
        SlavePath = Marshal.PtrToStringAnsi(ptsname(master));
        // The slave stays open here too, so the master does not hang up when the program closes the port.
        slave = open(SlavePath, O_RDWR | O_NOCTTY);
        if (slave < 0)
            Fail(SlavePath);
        var termios = new byte[256];
        if (tcgetattr(slave, termios) != 0)
            Fail("tcgetattr");
        cfmakeraw(termios);
        if (tcsetattr(slave, TCSANOW, termios) != 0)
            Fail("tcsetattr");
        for (int n = 0; PortName == null; n++)
        {
            string link = "/dev/ttyUSB" + n;
            if (symlink(SlavePath, link) == 0)
                PortName = link;
            else if (Marshal.GetLastWin32Error() != EEXIST)
                Fail(link);
        }
    }

    /// <summary>Reads what the program wrote, waiting up to timeoutMs for the first byte; 0 on timeout.</summary>
    public int Read(byte[] buffer, int timeoutMs)
    {
        var fds = new PollFd { fd = master, events = POLLIN };
        int ready = poll(ref fds, 1, timeoutMs);
        if (ready < 0 && Marshal.GetLastWin32Error() == EINTR)
            return 0;
        if (ready < 0)
            Fail("poll");
        if (ready == 0)
            return 0;
        int count = (int)read(master, buffer, (IntPtr)buffer.Length);
        if (count < 0)
            Fail("read");
        return count;
    }

    /// <summary>Writes bytes for the program to read.</summary>
    public void Write(byte[] data)
    {
        for (int done = 0; done < data.Length;)
        {
            var rest = new byte[data.Length - done];
            Array.Copy(data, done, rest, 0, rest.Length);
            int count = (int)write(master, rest, (IntPtr)rest.Length);
            if (count < 0)
                Fail("write");
            done += count;
        }
    }

    public void Dispose()
    {
        if (PortName != null)
            unlink(PortName);
        if (slave >= 0)
            close(slave);
        if (master >= 0)
            close(master);
        slave = master = -1;
    }

    private void Fail(string what)
    {
        int errno = Marshal.GetLastWin32Error();
        Dispose();
        throw new IOException(what + ": " + Marshal.PtrToStringAnsi(strerror(errno)));
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct PollFd { public int fd; public short events; public short revents; }

    [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
    [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
    [DllImport("libc", SetLastError = true)] private static extern IntPtr ptsname(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
    [DllImport("libc", SetLastError = true)] private static extern int close(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int tcgetattr(int fd, byte[] termios);
    [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
    [DllImport("libc", SetLastError = true)] private static extern int tcsetattr(int fd, int when, byte[] termios);
    [DllImport("libc", SetLastError = true)] private static extern int symlink(string target, string link);
    [DllImport("libc", SetLastError = true)] private static extern int unlink(string path);
    [DllImport("libc", SetLastError = true)] private static extern int poll(ref PollFd fds, uint count, int timeout);
    [DllImport("libc", SetLastError = true)] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
    [DllImport("libc", SetLastError = true)] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
    [DllImport("libc")] private static extern IntPtr strerror(int errno);
}
