/*
 * Wraps a CoreFoundation string created from a managed string and holds its handle until Dispose
 * releases it with CFRelease. After Dispose the handle is zero, so IsInvalid reports true and the
 * implicit IntPtr conversion yields zero. Value keeps the managed string passed in. The static
 * ToManagedString goes the other way: it copies any CFString's characters into a new managed
 * string.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// An immutable CoreFoundation string made from a managed string; Dispose releases it. Also turns
/// any CFStringRef back into a managed string.
/// </summary>
internal sealed class CfStringRef : IDisposable {

    private const string CoreFoundationPath = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";

    /// <summary>
    /// Passed by value to CFStringGetCharacters to pick which characters to copy.
    /// </summary>
    private struct CFRange {
        public CFIndex location;
        public CFIndex length;
    }

    [DllImport(CoreFoundationPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private static extern IntPtr CFStringCreateWithCharacters(IntPtr allocator, string chars, CFIndex numChars);

    [DllImport(CoreFoundationPath, CallingConvention = CallingConvention.Cdecl)]
    private static extern CFIndex CFStringGetTypeID();

    [DllImport(CoreFoundationPath, CallingConvention = CallingConvention.Cdecl)]
    private static extern CFIndex CFStringGetLength(IntPtr theString);

    [DllImport(CoreFoundationPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private static extern void CFStringGetCharacters(IntPtr theString, CFRange range, [Out] char[] buffer);

    private IntPtr handle;
    private readonly string value;

    public CfStringRef(string value) {
        this.value = value;
        // The count is value.Length in UTF-16 units, matching the chars marshalled as Unicode; a
        // null value throws here before any native call.
        handle = CFStringCreateWithCharacters(IntPtr.Zero, value, value.Length);
    }

    public IntPtr Handle {
        get { return handle; }
    }

    public string Value {
        get { return value; }
    }

    public bool IsInvalid {
        get { return handle == IntPtr.Zero; }
    }

    public static implicit operator IntPtr(CfStringRef s) {
        // A null wrapper converts to a zero pointer instead of throwing.
        return s == null ? IntPtr.Zero : s.handle;
    }

    public static int GetTypeID() {
        return CFStringGetTypeID();
    }

    public static string ToManagedString(IntPtr cfString) {
        if(cfString == IntPtr.Zero) return null;
        // A zero pointer has already returned null; a 5-character string gives a 5-element buffer
        // and the range 0 to 5.
        int length = CFStringGetLength(cfString);
        char[] buffer = new char[length];
        CFRange range = new CFRange { location = 0, length = length };
        CFStringGetCharacters(cfString, range, buffer);
        return new string(buffer);
    }

    public void Dispose() {
        // Zeroing the handle makes a second Dispose do nothing.
        if(handle != IntPtr.Zero) CoreFoundation.CFRelease(handle);
        handle = IntPtr.Zero;
    }
}
