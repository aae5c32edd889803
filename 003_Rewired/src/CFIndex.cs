using System;

/// <summary>
/// Wraps an IntPtr value that can be converted to an int or long.
/// </summary>
internal struct CFIndex {

    IntPtr value;

    /// <summary>
    /// Value as Int32
    /// </summary>
    public int AsInt32 {
        get { return value.ToInt32(); }
    }

    /// <summary>
    /// Value as Int64
    /// </summary>
    public long AsInt64 {
        get { return value.ToInt64(); }
    }

    private CFIndex(IntPtr value) {
        this.value = value;
    }

    /// <summary>
    /// ToInt32 throws OverflowException on a 64-bit process when the value does not fit in an int,
    /// for example 2^32.
    /// </summary>
    public static implicit operator int(CFIndex index) {
        return index.value.ToInt32();
    }
    /// <summary>
    /// Only an int can be converted in, so the stored value always fits in 32 bits unless it was
    /// set some other way.
    /// </summary>
    public static implicit operator CFIndex(int value) {
        return new CFIndex(new IntPtr(value));
    }
    public static implicit operator long(CFIndex index) {
        return index.value.ToInt64();
    }

    public override bool Equals(object obj) {
        if(obj == null) return false;
        if(!(obj is CFIndex)) return false;
        CFIndex ind = (CFIndex)obj;
        // Equality compares the raw pointer-sized value, so 5 stored from an int equals any other
        // 5.
        return value == ind.value;
    }
    public bool IsSameAs(CFIndex ind) {
        return value == ind.value;
    }
    public override int GetHashCode() {
        return value.GetHashCode();
    }
}
