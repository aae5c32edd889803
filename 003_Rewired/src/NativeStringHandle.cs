using System;

/// <summary>
/// Holds a native string handle together with its managed string.
/// </summary>
internal struct NativeStringHandle {

    IntPtr handle;
    string csString;

    public IntPtr Handle {
        get { return handle; }
    }

    public string Text {
        get { return csString; }
    }

    public NativeStringHandle(IntPtr handle, string csString) {
        this.handle = handle;
        this.csString = csString;
    }

    /// <summary>
    /// Lets the value be passed directly where native code expects the pointer.
    /// </summary>
    public static implicit operator IntPtr(NativeStringHandle obj) {
        return obj.handle;
    }
    public static implicit operator string(NativeStringHandle obj) {
        return obj.csString;
    }
}
