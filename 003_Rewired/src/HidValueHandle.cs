/*
 * Holds a native HID value reference together with the cookie of the element it belongs to,
 * reading both through IOHidNative calls. Assign derives the cookie right away, Release passes the
 * reference to CFRelease and clears it, and every native call here swallows exceptions, returning
 * 0 or a zero pointer where a result is needed.
 */
using System;
using Rewired.Utils;
using Logger = Rewired.Logger;

internal struct HidValueHandle
{
    private System.IntPtr valueRef;
    private uint cookie;

    public void Assign(System.IntPtr value)
    {
        valueRef = value;
        // The cookie is reset first, so a null reference or a failed lookup leaves it 0.
        cookie = 0U;
        if (valueRef == System.IntPtr.Zero)
        {
            return;
        }
        System.IntPtr element = Element;
        if (element != System.IntPtr.Zero)
        {
            try
            {
                cookie = IOHidNative.CreateElementCookie(element);
            }
            catch
            {
            }
        }
    }

    public void Release()
    {
        if (valueRef != System.IntPtr.Zero)
        {
            try
            {
                CoreFoundation.CFRelease(valueRef);
            }
            catch
            {
            }
            // Cleared so a second Release on this same struct copy does nothing; other copies of
            // the struct still hold the pointer.
            valueRef = System.IntPtr.Zero;
        }
    }

    public uint Cookie
    {
        get
        {
            return cookie;
        }
    }

    public int IntegerValue
    {
        get
        {
            try
            {
                // Any exception yields 0, which cannot be told apart from a genuine zero reading.
                return (int)IOHidNative.IOHIDValueGetIntegerValue(valueRef);
            }
            catch
            {
            }
            return 0;
        }
    }

    public System.IntPtr Element
    {
        get
        {
            try
            {
                return IOHidNative.IOHIDValueGetElement(valueRef);
            }
            catch
            {
            }
            return System.IntPtr.Zero;
        }
    }
}
