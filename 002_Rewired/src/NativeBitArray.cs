/*
 * Manages a 1024-bit set in a native buffer laid out as words of the pointer size, the form libc's
 * select() takes for its descriptor sets. CreateBitBuffer allocates the buffer. SetBit, ClearBit
 * and GetBit address one bit in it through 32- or 64-bit pointers chosen by IntPtr.Size. Select
 * passes such buffers to libc.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Rewired.Utils.Classes.Data;

internal class NativeBitArray {
	private const string LibcLibraryName = "libc.so.6";

	private const int MaxDescriptors = 1024;

	private static readonly int bitsPerWord;

	private static readonly int wordCount;

	private static readonly int wordSize;

	private static readonly bool is64Bit;

	/// <summary>
	/// Two bindings of the same libc select, one taking IntPtr and one taking raw pointers. Per
	/// POSIX, nfds is the highest descriptor plus one, and the return is the count of ready
	/// descriptors or -1.
	/// </summary>
	[DllImport("libc.so.6", EntryPoint = "select")]
	[SuppressUnmanagedCodeSecurity]
	public static extern int Select(int nfds, IntPtr readFds, IntPtr writeFds, IntPtr exceptFds, IntPtr timeout);

	[DllImport("libc.so.6", EntryPoint = "select")]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int Select(int nfds, void* readFds, void* writeFds, void* exceptFds, void* timeout);

	/// <summary>
	/// On 64-bit this gives 8-byte words of 64 bits each and 16 words; on 32-bit, 4-byte words of
	/// 32 bits and 32 words. Either way the buffer holds 128 bytes.
	/// </summary>
	static NativeBitArray() {
		is64Bit = IntPtr.Size == 8;
		wordSize = WordSizeInfo.NativeWordSize;
		bitsPerWord = 8 * wordSize;
		wordCount = MaxDescriptors / bitsPerWord;
	}

	public static NativeBuffer CreateBitBuffer() {
		if (!is64Bit) {
			return new NativeBuffer(wordCount * 4);
		}
		return new NativeBuffer(wordCount * 8);
	}

	/// <summary>
	/// Example on 64-bit: bit 70 falls in word 1 with mask 1L &lt;&lt; 6. Callers must keep bits
	/// within 0 to 1023, the buffer's span, as no range check is made.
	/// </summary>
	private static int WordIndex(int bit) {
		return bit / bitsPerWord;
	}

	/// <summary>
	/// % binds tighter than &lt;&lt;, so this is 1 &lt;&lt; (bit % bitsPerWord).
	/// </summary>
	private static int BitMask32(int bit) {
		return 1 << bit % bitsPerWord;
	}

	private static long BitMask64(int bit) {
		return 1L << bit % bitsPerWord;
	}

	public unsafe static void SetBit(int bit, NativeBuffer buffer) {
		if (buffer != null) {
			if (is64Bit) {
				SetBit64(bit, (long*)(void*)buffer.GetPointer(0));
			} else {
				SetBit32(bit, (int*)(void*)buffer.GetPointer(0));
			}
		}
	}

	private unsafe static void SetBit32(int bit, int* words) {
		if (words != null) {
			int* num = words + WordIndex(bit);
			*num |= BitMask32(bit);
		}
	}

	private unsafe static void SetBit64(int bit, long* words) {
		if (words != null) {
			long* num = words + WordIndex(bit);
			*num |= BitMask64(bit);
		}
	}

	public unsafe static void ClearBit(int bit, NativeBuffer buffer) {
		if (buffer != null) {
			if (is64Bit) {
				ClearBit64(bit, (long*)(void*)buffer.GetPointer(0));
			} else {
				ClearBit32(bit, (int*)(void*)buffer.GetPointer(0));
			}
		}
	}

	private unsafe static void ClearBit32(int bit, int* words) {
		if (words != null) {
			int* num = words + WordIndex(bit);
			*num &= ~BitMask32(bit);
		}
	}

	private unsafe static void ClearBit64(int bit, long* words) {
		if (words != null) {
			long* num = words + WordIndex(bit);
			*num &= ~BitMask64(bit);
		}
	}

	public unsafe static bool GetBit(int bit, NativeBuffer buffer) {
		if (buffer == null) {
			return false;
		}
		if (is64Bit) {
			return GetBit64(bit, (long*)(void*)buffer.GetPointer(0));
		}
		return GetBit32(bit, (int*)(void*)buffer.GetPointer(0));
	}

	private unsafe static bool GetBit32(int bit, int* words) {
		if (words == null) {
			return false;
		}
		return (words[WordIndex(bit)] & BitMask32(bit)) != 0;
	}

	private unsafe static bool GetBit64(int bit, long* words) {
		if (words == null) {
			return false;
		}
		return (words[WordIndex(bit)] & BitMask64(bit)) != 0L;
	}

	public static void ClearAll(NativeBuffer buffer) {
		if (buffer != null) {
			buffer.Clear();
		}
	}
}
