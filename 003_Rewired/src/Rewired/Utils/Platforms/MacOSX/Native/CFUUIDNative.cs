using System;
using System.Runtime.InteropServices;

namespace Rewired.Utils.Platforms.MacOSX.Native
{
    internal static class CFUUIDNative
    {
        /// <summary>
        /// A constant CFUUID made from its 16 bytes; CoreFoundation owns it, so it is never released.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CFUUIDGetConstantUUIDWithBytes(IntPtr allocator, byte byte0, byte byte1, byte byte2, byte byte3, byte byte4, byte byte5, byte byte6, byte byte7, byte byte8, byte byte9, byte byte10, byte byte11, byte byte12, byte byte13, byte byte14, byte byte15);
    }
}
