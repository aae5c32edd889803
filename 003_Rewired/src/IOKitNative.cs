/*
 * Binds IOKit functions through P/Invoke for enumerating registry services and reading their
 * properties, and defines flag and range constants. The bindings follow IOKit's own sequence:
 * build a matching dictionary with IOServiceMatching, pass it to IOServiceGetMatchingServices for
 * an iterator, then call IOIteratorNext until it yields 0. Each entry's properties are then read,
 * and each object is released with IOObjectRelease. Handles are 32-bit Mach port names, hence
 * uint.
 */
using System;
using Rewired.Utils;
using Rewired;

static internal class IOKitNative
{
    /// <summary>
    /// Full path to the framework binary, so the loader opens it directly.
    /// </summary>
    public const string LibraryPath = "/System/Library/Frameworks/IOKit.framework/IOKit";

    /// <summary>
    /// Adds one reference to the handle; each retain needs a matching IOObjectRelease. Returns a
    /// kern_return_t, 0 on success.
    /// </summary>
    [System.Runtime.InteropServices.DllImport (LibraryPath, CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [Rewired.CustomObfuscation(rename=false)]
    public static extern int IOObjectRetain(uint obj);

    [System.Runtime.InteropServices.DllImport(LibraryPath, CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [Rewired.CustomObfuscation(rename=false)]
    public static extern int IOObjectRelease(uint obj);

    /// <summary>
    /// Returns a CF dictionary matching services of the named class, or 0 on failure; the name is
    /// marshalled as a null-terminated ANSI string.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryPath, CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [Rewired.CustomObfuscation(rename=false)]
    public static extern nint IOServiceMatching ([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]string c_StringName);

    /// <summary>
    /// Consumes one reference to the matching dictionary, so it must not be released afterward. A
    /// masterPort of 0 selects the default port; on a 0 result the out iterator must later be
    /// released.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryPath, CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [Rewired.CustomObfuscation(rename=false)]
    public static extern int IOServiceGetMatchingServices([System.Runtime.InteropServices.In] uint masterPort,[System.Runtime.InteropServices.In]nint matching, out uint existing);

    /// <summary>
    /// Returns 0 once the iterator is exhausted; each non-zero result is a new reference that must
    /// be released.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryPath, CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [Rewired.CustomObfuscation(rename=false)]
    public static extern uint IOIteratorNext(uint iterator);

    /// <summary>
    /// Follows the Create rule: the caller owns the returned CF object and must release it; 0 is
    /// returned when the key, a CFString pointer, is absent.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryPath, CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [Rewired.CustomObfuscation(rename=false)]
    public static extern nint IORegistryEntryCreateCFProperty(uint entry, nint key, nint allocator, uint options);

    /// <summary>
    /// On a 0 result, properties holds a new dictionary of every property on the entry, which the
    /// caller must release.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryPath, CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [Rewired.CustomObfuscation(rename=false)]
    public static extern int IORegistryEntryCreateCFProperties (
        uint entry, out nint properties, nint allocator, uint options);

    /// <summary>
    /// These three counts report the handle's kernel, user and combined references, for checking
    /// that retains and releases balance.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryPath, CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [Rewired.CustomObfuscation(rename=false)]
    public static extern uint IOObjectGetKernelRetainCount(uint @object);

    [System.Runtime.InteropServices.DllImport(LibraryPath, CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [Rewired.CustomObfuscation(rename=false)]
    public static extern uint IOObjectGetUserRetainCount(uint @object);

    [System.Runtime.InteropServices.DllImport(LibraryPath, CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [Rewired.CustomObfuscation(rename=false)]
    public static extern uint IOObjectGetRetainCount(uint @object);

    /// <summary>
    /// True when the object's class is className or derives from it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryPath, CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [Rewired.CustomObfuscation(rename=false)]
    public static extern bool IOObjectConformsTo(uint @object, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string className);
}

/// <summary>
/// Each value is a separate bit, so the two can be combined with bitwise OR; NoDownload is the top
/// bit, which the uint base type holds without a sign.
/// </summary>
internal enum EffectStartFlags : uint
{
    Solo = 0x00000001,
    NoDownload = 0x80000000
}

/// <summary>
/// Each value is a distinct single bit.
/// </summary>
internal enum EffectCoordinateFlags : uint
{
    Cartesian = 0x00000010,
    Polar = 0x00000020,
    Spherical = 0x00000040
}


/// <summary>
/// MinAxisValue is the negation of MaxAxisValue and UnitRange equals MaxAxisValue, so the span from
/// minimum to maximum is twice UnitRange, with CenterValue halfway.
/// </summary>
internal static class InputRangeConstants
{
    public const int MinAxisValue = -0x00010000;
    public const int MaxAxisValue =  0x00010000;
    public const int CenterValue = 0;
    public const int UnitRange =  0x00010000;
    public const uint NoFlags = 0;
}
