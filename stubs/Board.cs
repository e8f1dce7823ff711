// Stand-in for the serial board on the device's internal UART: a pseudo-terminal whose other end (portName)
// is the app's port. It answers "Q" with "VER:<version>" and "S" with "KEY:<key>", a line each, from what it
// was given, and nothing for what it wasn't.
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

public class Board
{
    const int O_RDWR = 2, O_NOCTTY = 0x100;

    [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
    [DllImport("libc")] static extern int grantpt(int fd);
    [DllImport("libc")] static extern int unlockpt(int fd);
    [DllImport("libc")] static extern IntPtr ptsname(int fd);
    [DllImport("libc")] static extern int open(string path, int flags);
    [DllImport("libc")] static extern int read(int fd, byte[] buffer, int count);
    [DllImport("libc")] static extern int write(int fd, byte[] buffer, int count);

    public readonly string portName;
    readonly int master;
    readonly string version, key;

    public Board(string version, string key)
    {
        this.version = version;
        this.key = key;
        master = posix_openpt(O_RDWR | O_NOCTTY);
        if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            throw new InvalidOperationException("no pseudo-terminal: errno " + Marshal.GetLastWin32Error());
        portName = Marshal.PtrToStringAnsi(ptsname(master));
        // Held open, so that the line stays up while the app's port is closed.
        open(portName, O_RDWR | O_NOCTTY);
        new Thread(Answer) { IsBackground = true }.Start();
    }

    void Answer()
    {
        StringBuilder line = new StringBuilder();
        byte[] buffer = new byte[256];
        int count;
        while ((count = read(master, buffer, buffer.Length)) > 0)
        {
            foreach (char c in Encoding.ASCII.GetString(buffer, 0, count))
            {
                if (c != '\n')
                {
                    line.Append(c);
                    continue;
                }
                string query = line.ToString().Trim();
                line.Clear();
                if (query == "Q" && version != "") Send("VER:" + version);
                else if (query == "S" && key != "") Send("KEY:" + key);
            }
        }
    }

    void Send(string answer)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(answer + "\n");
        write(master, bytes, bytes.Length);
    }
}
