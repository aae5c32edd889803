/*
 * Collects the properties of a HID device and its elements into string-keyed dictionaries of plain
 * managed values. AddDeviceInfo reads a fixed set of device properties through AddStringProperty
 * and AddNumberProperty. Each of these queries the device by a key, checks the Core Foundation
 * type of the result, and stores a managed string or long under a chosen name. BuildElementList
 * turns an array of element references into a list of per-element dictionaries, recursing into
 * collection elements.
 */
using System;
using System.Collections.Generic;

internal static class HidDeviceInfo
{
    /// <summary>
    /// Every call passes add_not_found as true, so all twelve names are present afterwards; a
    /// missing or wrongly typed property shows as an empty string or 0L rather than an absent key.
    /// Because dict.Add is used, a dict that already holds any of these names throws.
    /// </summary>
    public static void AddDeviceInfo(IntPtr device, Dictionary<string, object> dict)
    {
        if (device == IntPtr.Zero)
            throw new ArgumentNullException();

        if (dict == null)
            throw new ArgumentNullException();

        AddStringProperty(device, dict, "Product", DeviceKeys.ProductKey, true);
        AddStringProperty(device, dict, "Manufacturer", DeviceKeys.ManufacturerKey, true);
        AddStringProperty(device, dict, "SerialNumber", DeviceKeys.SerialNumberKey, true);
        AddStringProperty(device, dict, "Transport", DeviceKeys.TransportKey, true);

        AddNumberProperty(device, dict, "VendorID", DeviceKeys.VendorIDKey, true);
        AddNumberProperty(device, dict, "ProductID", DeviceKeys.ProductIDKey, true);
        AddNumberProperty(device, dict, "VersionNumber", DeviceKeys.VersionNumberKey, true);
        AddNumberProperty(device, dict, "LocationID", DeviceKeys.LocationIDKey, true);
        AddNumberProperty(device, dict, "PrimaryUsagePage", DeviceKeys.PrimaryUsagePageKey, true);
        AddNumberProperty(device, dict, "PrimaryUsage", DeviceKeys.PrimaryUsageKey, true);

        AddNumberProperty(device, dict, "MaxInputReportSize", DeviceKeys.MaxInputReportSizeKey, true);
        AddNumberProperty(device, dict, "MaxOutputReportSize", DeviceKeys.MaxOutputReportSizeKey, true);
    }

    // When topLevelOnly is set, elements that have a parent are skipped. Children of collections are listed in full.
    public static List<object> BuildElementList(IntPtr[] elements, bool topLevelOnly)
    {
        // Null input yields null rather than an empty list, which the recursive call checks for
        // before adding "Elements".
        if (elements == null)
            return null;

        List<object> list = new List<object>();

        for (int i = 0; i < elements.Length; i++)
        {
            IntPtr element = elements[i];
            // Null entries and references whose Core Foundation type is not an element are
            // skipped, so the returned list can be shorter than the input array.
            if (element == IntPtr.Zero || (int)CoreFoundation.CFGetTypeID(element) != (int)IOHidNative.IOHIDElementGetTypeID())
                continue;

            bool hasParent = IOHidNative.IOHIDElementGetParent(element) != IntPtr.Zero;
            if (topLevelOnly && hasParent)
                continue;

            uint usagePage = IOHidNative.IOHIDElementGetUsagePage(element);
            uint usage = IOHidNative.IOHIDElementGetUsage(element);
            Dictionary<string, object> dict = new Dictionary<string, object>();

            dict.Add("UsagePage", usagePage);
            dict.Add("Usage", usage);
            dict.Add("ElementCookie", IOHidNative.CreateElementCookie(element).Value);
            dict.Add("ElementRefPtr", element); // this is needed for setting queue
            dict.Add("Name", CoreFoundationInterop.StringRefToString(IOHidNative.IOHIDElementGetName(element)));
            dict.Add("HasNullState", IOHidNative.IOHIDElementHasNullState(element));
            dict.Add("HasPreferredState", IOHidNative.IOHIDElementHasPreferredState(element));
            dict.Add("IsArray", IOHidNative.IOHIDElementIsArray(element));
            dict.Add("IsRelative", IOHidNative.IOHIDElementIsRelative(element));
            dict.Add("IsWrapping", IOHidNative.IOHIDElementIsWrapping(element));
            dict.Add("ReportSize", IOHidNative.IOHIDElementGetReportSize(element));
            dict.Add("Max", IOHidNative.IOHIDElementGetLogicalMax(element).AsInt64);
            dict.Add("Min", IOHidNative.IOHIDElementGetLogicalMin(element).AsInt64);

            // Only collection elements get an "Elements" entry. Children are built with
            // topLevelOnly false because their parent is this collection, so filtering on
            // topLevelOnly here would drop them all.
            if (IOHidNative.IOHIDElementGetType(element) == DeviceKeys.IOHIDElementType.Collection)
            {
                IntPtr[] children = CoreFoundationInterop.ArrayToIntPtrArray(IOHidNative.IOHIDElementGetChildren(element));
                if (children != null)
                {
                    List<object> childElements = BuildElementList(children, false);
                    if (childElements != null)
                        dict.Add("Elements", childElements);
                }
            }

            list.Add(dict);
        }

        return list;
    }

    /// <summary>
    /// Throws on a zero device, a null dict, a null or empty key_name, or a null or zero key. A
    /// property that is absent or not a CFString is stored as string.Empty when add_not_found is
    /// set, and otherwise left out.
    /// </summary>
    public static void AddStringProperty(IntPtr device, Dictionary<string, object> dict, string key_name, CfStringRef key, bool add_not_found = false)
    {
        if (device == IntPtr.Zero)
            throw new ArgumentNullException();

        if (dict == null || key_name == null || key_name == string.Empty || key == null || (IntPtr)key == IntPtr.Zero)
            throw new ArgumentNullException();

        IntPtr prop = IOHidNative.IOHIDDeviceGetProperty(device, (IntPtr)key);
        if (prop == IntPtr.Zero || (int)CoreFoundation.CFGetTypeID(prop) != CfStringRef.GetTypeID())
        {
            if (add_not_found)
                dict.Add(key_name, string.Empty);
            return;
        }

        dict.Add(key_name, CfStringRef.ToManagedString(prop));
    }

    /// <summary>
    /// Validation and not-found handling match AddStringProperty, except that the property must be
    /// a CFNumber and the fallback value is 0L.
    /// </summary>
    public static void AddNumberProperty(IntPtr device, Dictionary<string, object> dict, string key_name, CfStringRef key, bool add_not_found = false)
    {
        if (device == IntPtr.Zero)
            throw new ArgumentNullException();

        if (dict == null || key_name == null || key_name == string.Empty || key == null || (IntPtr)key == IntPtr.Zero)
            throw new ArgumentNullException();

        IntPtr prop = IOHidNative.IOHIDDeviceGetProperty(device, (IntPtr)key);
        if (prop == IntPtr.Zero || (int)CoreFoundation.CFGetTypeID(prop) != (int)CoreFoundation.CFNumberGetTypeID())
        {
            if (add_not_found)
                dict.Add(key_name, 0L);
            return;
        }

        // The CFNumber's byte size chooses the read: 8 bytes is read as Int64, and 4 bytes as
        // Int32 widened to long, so both end up stored as a long. Any other size throws before the
        // key is added, which also stops AddDeviceInfo from reading the properties after it.
        long bytes = (long)CoreFoundation.CFNumberGetByteSize(prop);
        long value;
        if (bytes == 8)
            value = CoreFoundation.CFNumberToInt64(prop);
        else if (bytes == 4)
            value = CoreFoundation.CFNumberToInt32(prop);
        else
            throw new Exception("Unexpected number of bytes in CFNumber: " + bytes);

        dict.Add(key_name, value);
    }
}
