using System;

internal static class NativeStructs {
	/// <summary>
	/// Two pointer-sized fields; PairSize is 16 bytes on 64-bit and 8 bytes on 32-bit.
	/// </summary>
	public struct NativePair {
		public IntPtr Low;

		public IntPtr High;

		public static int PairSize => IntPtr.Size * 2;
	}
}
