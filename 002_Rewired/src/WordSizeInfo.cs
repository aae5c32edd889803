/*
 * Gives the native word size in bytes (8 when SystemInfo.is64Bit, 4 otherwise), how many such
 * words hold a given number of bits, and whether a bit is set in a native word array.
 */
using System;
using Rewired.Utils;

internal static class WordSizeInfo {
	public static readonly int NativeWordSize;

	static WordSizeInfo() {
		NativeWordSize = ((!SystemInfo.is64Bit) ? 4 : 8);
	}

	/// <summary>
	/// Ceiling division: on 64-bit, 1024 bits give 1023/64 + 1 = 16 words and 65 bits give 2; 0
	/// bits give 1, because -1/64 truncates to 0.
	/// </summary>
	public static int WordCountFor(int bitCount) {
		return (bitCount - 1) / (NativeWordSize * 8) + 1;
	}

	public static bool IsBitSet(int bit, IntPtr words) {
		if (SystemInfo.is64Bit) {
			return IsBitSet64(bit, ref words);
		}
		return IsBitSet32(bit, ref words);
	}

	private unsafe static bool IsBitSet32(int bit, ref IntPtr words) {
		int* ptr = (int*)(void*)words;
		// Example: bit 40 reads word 1 with mask 1 << 8.
		return (1L << bit % 32 & ptr[bit / 32]) != 0;
	}

	private unsafe static bool IsBitSet64(int bit, ref IntPtr words) {
		long* ptr = (long*)(void*)words;
		return (1L << bit % 64 & ptr[bit / 64]) != 0;
	}
}
