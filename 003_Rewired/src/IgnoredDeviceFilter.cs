/*
 * Decides whether a HID device, given its vendor and product ids, should be skipped, using device
 * lists read from the SDL game controller ignore environment variables. The lists load lazily on
 * the first read of the initialized property, which IsDeviceIgnored, Initialize and
 * LoadIgnoreDevicesForEntry all perform. When the except list has any entries it acts as an allow
 * list, and the plain ignore list is not consulted. Otherwise, only devices in the ignore list are
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

using Rewired;

internal static class IgnoredDeviceFilter {

    private const string SDL_LIB_NAME = "libsteam_api";
    private const ushort VALVE_VENDOR_ID = 0x28DE;

    private static bool _initialized = false;
    private static bool _initializeAttempted = false;

    private static bool initialized {
        get {
            if(_initializeAttempted) return _initialized;
            // Both flags are set before loading so that the nested initialized check in
            // LoadIgnoreDevicesForEntry returns true instead of recursing.
            _initializeAttempted = true;
            _initialized = true;

            // Load SDL environment IgnoreDevices values
            if(_initialized) LoadIgnoreLists();
            return _initialized;
        }
    }

    internal static bool IsDeviceIgnored(ushort vendor_id, ushort product_id) {
        if(!initialized) return false;

        // Explicit Device only filter: every device not listed is ignored
        {
            int count = _SDL_GameControllerIgnoreDevicesExcept.Count;
            if(count > 0) {
                // Filter by vendor
                if(vendor_id == VALVE_VENDOR_ID)
                    return false;

                for(int i = 0; i < count; i++) {
                    PidVid entry = _SDL_GameControllerIgnoreDevicesExcept[i];
                    if(entry.productId != product_id || entry.vendorId != vendor_id) continue;
                    return false;
                }
                // The device is neither the exempt vendor nor in the except list, so it is
                // ignored.
                return true;
            }
        }

        // Filter by IgnoreDevices
        {
            int count = _SDL_GameControllerIgnoreDevices.Count;
            for(int i = 0; i < count; i++) {
                PidVid entry = _SDL_GameControllerIgnoreDevices[i];
                if(entry.productId != product_id || entry.vendorId != vendor_id) continue;
                return true;
            }
        }

        return false;
    }

    /* INIT */
    internal static void Initialize() {
        if(!initialized) return;
    }

    // Reads the SDL ignore lists from environment variables
    internal static void LoadIgnoreLists() {
        LoadIgnoreDevicesForEntry(System.Environment.GetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES"), _SDL_GameControllerIgnoreDevices);
        LoadIgnoreDevicesForEntry(System.Environment.GetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES_EXCEPT"), _SDL_GameControllerIgnoreDevicesExcept);
    }

    private static void LoadIgnoreDevicesForEntry(string value, List<PidVid> output) {
        if(!initialized) return;
        // Cleared first so that a repeat call replaces the list instead of appending duplicates.
        output.Clear();
        if(string.IsNullOrEmpty(value)) return;

        String[] devices = value.Split(',');
        for(int i = 0; i < devices.Length; i++) {
            string device = devices[i];
            
            // Clean input
            device = Regex.Replace(device, "0x", "");
            device = Regex.Replace(device, "[^a-fA-F0-9]", "");
            // Entries that do not clean down to exactly eight hex digits are skipped silently.
            if(String.IsNullOrEmpty(device) || device.Length != 8) continue;

            // Parse value
            PidVid pidVid;
            try {
                // The last four digits become the first PidVid argument and the first four the
                // second; 0x1234/0x5678 cleans to 12345678 and passes 0x5678, then 0x1234.
                pidVid = new PidVid(
                    UInt16.Parse(device.Substring(4, 4), System.Globalization.NumberStyles.AllowHexSpecifier), // vendor id
                    UInt16.Parse(device.Substring(0, 4), System.Globalization.NumberStyles.AllowHexSpecifier)  // product id
                );
            } catch(System.Exception) {
                continue;
            }

            output.Add(pidVid);
        }
    }

    /// <summary>
    /// Calls to this method are removed unless the DEBUG_THIS symbol is defined where they are
    /// made.
    /// </summary>
    [Conditional("DEBUG_THIS")]
    private static void Log(object message) {
        Rewired.Logger.Log(message, true);
    }

    private static readonly List<PidVid> _SDL_GameControllerIgnoreDevices = new List<PidVid>();
    private static readonly List<PidVid> _SDL_GameControllerIgnoreDevicesExcept = new List<PidVid>();
}
