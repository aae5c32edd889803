/*
 * Binds libc read and write on a file descriptor with a native buffer and a byte count. Per POSIX,
 * they return the bytes transferred or -1.
 */
using System;
using System.Runtime.InteropServices;

internal static class PosixIo {
	internal const string LibcLibraryName = "libc.so.6";

	[DllImport("libc.so.6", EntryPoint = "read")]
	public static extern int Read(int fd, IntPtr buffer, int count);

	[DllImport("libc.so.6", EntryPoint = "write")]
	public static extern int Write(int fd, IntPtr buffer, int count);
}
