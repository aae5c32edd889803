using System.Runtime.InteropServices;

/// <summary>
/// Raw libc open, fcntl and close for the device nodes; each returns -1 on error.
/// </summary>
internal static class PosixFile {
    [DllImport("libc.so.6", EntryPoint = "open")]
    public static extern int Open(string path, int flags, int mode);

    [DllImport("libc.so.6", EntryPoint = "fcntl")]
    public static extern int Fcntl(int fd, int cmd, int arg);

    [DllImport("libc.so.6", EntryPoint = "close")]
    public static extern int Close(int fd);
}
