using System;
using System.Collections.Generic;

internal sealed partial class JoystickManager
{
    /// <summary>
    /// Copies every IOHIDDevice service whose device usage page and usage match. The matching
    /// dictionary is consumed by IOServiceGetMatchingServices, so it is not released here.
    /// </summary>
    private List<HidDevice> GetDevicesForUsage(uint usagePage, uint usage, bool requireLocationId)
    {
        IntPtr matchingDictionary = IOKitNative.IOServiceMatching(DeviceKeys.IOHIDDevice);
        if(matchingDictionary == IntPtr.Zero) return new List<HidDevice>();
        SetNumberValue(matchingDictionary, DeviceKeys.DeviceUsagePageKey, usagePage);
        SetNumberValue(matchingDictionary, DeviceKeys.DeviceUsageKey, usage);
        return CopyIOHIDDevices(matchingDictionary, requireLocationId);
    }

    private static unsafe void SetNumberValue(IntPtr dictionary, IntPtr key, uint value)
    {
        IntPtr number = CoreFoundation.CFNumberCreate(CoreFoundation.NullPointer, CoreFoundation.CFNumberType.IntType, (IntPtr)(&value));
        if(number == IntPtr.Zero) return;
        CoreFoundation.CFDictionarySetValue(dictionary, key, number);
        CoreFoundation.CFRelease(number);
    }
}
