/*
 * Wraps a raw pointer to a zero-terminated UTF-8 byte sequence and decodes it to a managed string
 * on demand. Decoding finds the terminator, copies the bytes into one shared static buffer under a
 * lock, and decodes from that buffer. A null pointer or an empty string gives string.Empty.
 */
using System.Runtime.InteropServices;
using System.Text;

internal struct NativeUtf8String
{
	private const int DefaultBufferSize = 255;

	private const int BufferGrowth = 100;

	private unsafe void* pointer;

	private static byte[] buffer = new byte[DefaultBufferSize];

	private static object syncRoot = new object();

	public unsafe NativeUtf8String(void* ptr)
	{
		pointer = ptr;
	}

	public static unsafe implicit operator NativeUtf8String(void* ptr)
	{
		return new NativeUtf8String(ptr);
	}

	public static implicit operator string(NativeUtf8String value)
	{
		return value.ToString();
	}

	public override unsafe string ToString()
	{
		if (pointer == null)
		{
			return string.Empty;
		}
		return ReadString(pointer);
	}

	private static unsafe string ReadString(void* source)
	{
		if (source == null)
		{
			return string.Empty;
		}
		byte* bytes = (byte*)source;
		int length = 0;
		while (bytes[length] != 0)
		{
			length++;
		}
		if (length == 0)
		{
			return string.Empty;
		}
		lock (syncRoot)
		{
			if (buffer.Length < length)
			{
				EnsureCapacity(length);
			}
			Marshal.Copy((System.IntPtr)source, buffer, 0, length);
			return Encoding.UTF8.GetString(buffer, 0, length);
		}
	}

	/// <summary>
	/// Grows in steps of 100 from the current length and never shrinks: a 255-byte buffer needing
	/// 400 goes to 355, then 455.
	/// </summary>
	private static void EnsureCapacity(int required)
	{
		int size = buffer.Length;
		while (size < required)
		{
			size += BufferGrowth;
		}
		buffer = new byte[size];
	}
}
