/*
 * Wraps an unsigned integer as a value-typed cookie that converts implicitly to and from uint and
 * compares by that integer alone.
 */
using System;

struct ElementCookie {
    private uint cookieInt;

    public uint Value {
        get { return cookieInt; }
    }

    public ElementCookie(uint cookieUInt) {
        cookieInt = cookieUInt;
    }

    /// <summary>
    /// A zero pointer yields cookie 0; any other pointer is read as a 32-bit signed integer and
    /// then cast to uint.
    /// </summary>
    public ElementCookie(IntPtr cookie_ptr) {
        if (cookie_ptr == IntPtr.Zero) {
            cookieInt = 0;
            return;
        }

        cookieInt = (uint) cookie_ptr.ToInt32();
    }

    public override string ToString() {
        return cookieInt.ToString();
    }

    /// <summary>
    /// Any object that is not an ElementCookie, including null, is unequal.
    /// </summary>
    public override bool Equals(object obj) {
        if (!(obj is ElementCookie))
            return false;

        return this.cookieInt == ((ElementCookie) obj).cookieInt;
    }

    public override int GetHashCode() {
        return this.cookieInt.GetHashCode();
    }

    public static bool operator ==(ElementCookie a, ElementCookie b) {
        if (object.ReferenceEquals(a, b)) {
            return true;
        }

        // Equality rests only on the stored integer, matching Equals and GetHashCode.
        return (a.cookieInt == b.cookieInt);
    }

    public static bool operator !=(ElementCookie a, ElementCookie b) {
        return !(a == b);
    }

    public static implicit operator uint(ElementCookie cookie) {
        return cookie.cookieInt;
    }

    /// <summary>
    /// Lets a bare uint be passed wherever a cookie is expected.
    /// </summary>
    public static implicit operator ElementCookie(uint cookie) {
        return new ElementCookie(cookie);
    }
}
