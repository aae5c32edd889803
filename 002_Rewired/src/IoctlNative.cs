using System;

internal class IoctlNative
{
    /// <summary>
    /// The versioned glibc name is used so that the library loads without the development symlink
    /// libc.so.
    /// </summary>
    private const string LibcPath = "libc.so.6";

    #region Constants

    /// <summary>
    /// Request layout, from low bit to high: nr is bits 0-7, type is bits 8-15, size is bits 16-29
    /// and dir is bits 30-31. Each mask equals (1 &lt;&lt; bits) - 1 for its field.
    /// </summary>
    public const int IocNrBits = 8;
    public const int IocTypeBits = 8;
    public const int IocSizeBits = 14;
    public const int IocDirBits = 2;

    public const int IocNrMask = 255;
    public const int IocTypeMask = 255;
    public const int IocSizeMask = 16383;
    public const int IocDirMask = 3;

    public const int IocNrShift = 0;
    public const int IocTypeShift = 8;
    public const int IocSizeShift = 16;
    public const int IocDirShift = 30;
    
    public const uint IocDirNone = 0;
    public const uint IocDirWrite = 1;
    public const uint IocDirRead = 2;
    /// <summary>
    /// The direction values are pre-shifted into place: write is 0x40000000 and read is 0x80000000.
    /// </summary>
    public const uint IocWriteFlag = IocDirWrite << IocDirShift;
    public const uint IocReadFlag = IocDirRead << IocDirShift;
    /// <summary>
    /// Both direction bits together give 0xC0000000.
    /// </summary>
    public const uint IocReadWriteFlags = (IocDirWrite | IocDirRead) << IocDirShift;
    /// <summary>
    /// IocSizeMask &lt;&lt; 16 gives 0x3FFF0000, the size field in its place.
    /// </summary>
    public const uint IocSizeField = IocSizeMask << IocSizeShift;
    public const uint IocSizeShiftUnsigned = 16;
    
    #endregion

    #region libc ioctl

    // int ioctl(int fd, unsigned long request, ...);
    [System.Runtime.InteropServices.DllImport(IoctlNative.LibcPath, EntryPoint = "ioctl")]
    private static extern int Ioctl64(int fd, ulong request);
    [System.Runtime.InteropServices.DllImport(IoctlNative.LibcPath, EntryPoint = "ioctl")]
    private static extern int Ioctl32(int fd, uint request);

    [System.Runtime.InteropServices.DllImport(IoctlNative.LibcPath, EntryPoint = "ioctl")]
    private static extern int Ioctl64(int fd, ulong request, IntPtr arg);
    [System.Runtime.InteropServices.DllImport(IoctlNative.LibcPath, EntryPoint = "ioctl")]
    private static extern int Ioctl64(int fd, ulong request, out long arg);
    [System.Runtime.InteropServices.DllImport(IoctlNative.LibcPath, EntryPoint = "ioctl")]
    private static extern unsafe int Ioctl64(int fd, ulong request, void* arg);

    [System.Runtime.InteropServices.DllImport(IoctlNative.LibcPath, EntryPoint = "ioctl")]
    private static extern int Ioctl32(int fd, uint request, IntPtr arg);
    [System.Runtime.InteropServices.DllImport(IoctlNative.LibcPath, EntryPoint = "ioctl")]
    private static extern int Ioctl32(int fd, uint request, out long arg);
    [System.Runtime.InteropServices.DllImport(IoctlNative.LibcPath, EntryPoint = "ioctl")]
    private static extern unsafe int Ioctl32(int fd, uint request, void* arg);
    
    public static int InvokeIoctl(int fd, ulong request) {
        // On 32-bit systems the C unsigned long is 32 bits wide, so the request is narrowed to
        // uint to match that call form. Any bits above 31 are dropped.
        return Rewired.Utils.SystemInfo.is64Bit ? Ioctl64(fd, request) : Ioctl32(fd, (uint)request);
    }

    public static int InvokeIoctl(int fd, ulong request, IntPtr arg) {
        return Rewired.Utils.SystemInfo.is64Bit ? Ioctl64(fd, request, arg) : Ioctl32(fd, (uint)request, arg);
    }

    public static int InvokeIoctl(int fd, ulong request, out long arg) {
        return Rewired.Utils.SystemInfo.is64Bit ? Ioctl64(fd, request, out arg) : Ioctl32(fd, (uint)request, out arg);
    }

    public static unsafe int InvokeIoctl(int fd, ulong request, void* arg) {
        return Rewired.Utils.SystemInfo.is64Bit ? Ioctl64(fd, request, arg) : Ioctl32(fd, (uint)request, arg);
    }

    #endregion

    #region ioctl helpers

    public static uint EncodeIoctl(uint dir, byte type, int nr, int size) {
        // No field is masked here. Callers must keep nr within 0..255 and size within 0..16383, or
        // the extra bits spill into the type and dir fields. A negative size sets the dir bits.
        // For example, EncodeRead(0x45, 2, 4) gives 0x80000000 | 0x40000 | 0x4500 | 2 =
        // 0x80044502.
        uint result = (dir << IocDirShift) | ((uint)type << IocTypeShift) | ((uint)nr << IocNrShift) | ((uint)size << IocSizeShift);
        return result;
    }

    /// <summary>
    /// Creates an ioctl request code.
    /// </summary>
    public static uint EncodeNoData(byte type, int nr) {
        return EncodeIoctl(IocDirNone, type, nr, 0);
    }
    
    /// <summary>
    /// Creates an ioctl request code that takes a read (OUT) buffer argument.
    /// </summary>
    public static uint EncodeRead(byte type, int nr, int size) { // Note: Using "Read" to mean it's an out param
        return EncodeIoctl(IocDirRead, type, nr, size);
    }

    /// <summary>
    /// Creates an ioctl request code that takes a write (IN) buffer argument.
    /// </summary>
    public static uint EncodeWrite(byte type, int nr, int size) { // Note: Using "Write" to mean it's for IN param, which "reads" from the perspective of kernel
        return EncodeIoctl(IocDirWrite, type, nr, size);
    }

    /// <summary>
    /// Creates an ioctl request code that takes a read and write buffer argument.
    /// </summary>
    public static uint EncodeReadWrite(byte type, int nr, int size) {
        // The two direction flags are ORed, so dir is 3.
        return EncodeIoctl(IocDirRead | IocDirWrite, type, nr, size);
    }

    /// <summary>
    /// IOC_DIR(request)
    /// </summary>
    public static uint DecodeDirection(int request) {
        // The cast to uint makes the shift logical. An arithmetic shift on a negative int would
        // copy the high read bit, and the mask relies on the zeros a logical shift brings in.
        return ((uint)request >> IocDirShift) & IocDirMask;
    }

    /// <summary>
    /// IOC_TYPE(request)
    /// </summary>
    public static uint DecodeType(int request) {
        return ((uint)request >> IocTypeShift) & IocTypeMask;
    }

    /// <summary>
    /// IOC_NR(request)
    /// </summary>
    public static uint DecodeNumber(int request) {
        return ((uint)request >> IocNrShift) & IocNrMask;
    }

    /// <summary>
    /// IOC_SIZE(request).
    /// Returns 0 for requests that don't read or write.
    /// </summary>
    public static uint DecodeSize(int request) {
        return ((uint)request >> (int)IocSizeShiftUnsigned) & IocSizeMask;
    }

    #endregion
}
