using System;

/// <summary>
/// Holds an object reference inside a struct field.
/// </summary>
internal struct BoxedValue {
    public object Content;
}

/// <summary>
/// Backed by uint; Unspecified is the default zero value.
/// </summary>
internal enum DeviceListMode : uint {
    Unspecified = 0u,
    Primary = 1u,
    Secondary = 2u,
}

internal struct RawInputState {
    public uint ValueA;
    public uint ValueB;
    public uint ValueC;
    public IntPtr Pointer;
}

internal struct IntWrapper {
    public int Payload;
}
