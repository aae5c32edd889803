/*
 * Declares small data holders: an object box, a three-value device list mode, and structs for
 * constant and custom force feedback parameters.
 */
using System;

internal struct BoxedValue {
    public object Content;
}

internal enum DeviceListMode : uint {
    Unspecified = 0u,
    Primary = 1u,
    Secondary = 2u,
}

internal struct ForceFeedbackCustomForce {
    public uint ChannelCount;
    public uint SamplePeriod;
    public uint SampleCount;
    public IntPtr ForceData;
}

internal struct ForceFeedbackConstantForce {
    public int Magnitude;
}
