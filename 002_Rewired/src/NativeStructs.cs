using System;

internal static class NativeStructs {
	/// <summary>
	/// A timeval: two pointer-sized fields; Size is 16 bytes on 64-bit and 8 bytes on 32-bit.
	/// </summary>
	public struct TimeVal {
		public IntPtr Seconds;

		public IntPtr Microseconds;

		public static int Size => IntPtr.Size * 2;
	}
}
