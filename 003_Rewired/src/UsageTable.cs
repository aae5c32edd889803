/*
 * Maps a pair of HID usage page and usage id to a readable name. Instance builds one shared table
 * from the built-in pages on first access, and the constructor also accepts any other page array.
 * GetUsageName scans the pages for a matching PageId and looks the id up in that page's
 * dictionary. When no name is found it falls back to the decimal id, or to a hex string when no
 * page matches.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Rewired;
using Rewired.Data;
using Rewired.Platforms;
using Rewired.Interfaces;
using Rewired.HID;
using Rewired.Utils;
using Rewired.Utils.Classes.Data;

internal class UsagePage {
    public uint PageId;
    public string PageName;
    public Dictionary<uint, string> UsageNames;
}
internal sealed class UsageTable {
    private static UsageTable _instance;
    /// <summary>
    /// The table is built on the first read of Instance and the same object is returned on every
    /// later read.
    /// </summary>
    public static UsageTable Instance {
        get { return _instance != null ? _instance : (_instance = new UsageTable(_LOOKUP_TABLES)); }
    }

    private UsagePage[] _lookupTables;

    /// <summary>
    /// Keeps the array reference as given; pages are searched in array order.
    /// </summary>
    public UsageTable(UsagePage[] lookupTables) {
        this._lookupTables = lookupTables;
    }

    /// <summary>
    /// Examples: page 0x01 with id 0x30 gives "X"; page 0x01 with id 0x3D gives "61"; page 0x09
    /// with id 0x01 gives "Unknown usage: 0x1". Only the id appears in the fallback text, never the
    /// page.
    /// </summary>
    public string GetUsageName(uint usagePage, uint usageId) {
        // The first page with a matching PageId decides the result, so later pages with the same
        // id are never searched.
        for (int i = 0; i < _lookupTables.Length; i++) {
            if (_lookupTables[i].PageId != usagePage) continue;
            string s;
            if (!_lookupTables[i].UsageNames.TryGetValue(usageId, out s)) {
                // Unknown usage, return integer value as string
                return usageId.ToString();
            }
            return _lookupTables[i].UsageNames[usageId];
        }
        
        // Unknown usage page, return the hex representation
        return "Unknown usage: 0x" + usageId.ToString("x");
    }

    /// <summary>
    /// Each read builds a fresh array and fresh dictionaries; Instance reads it only once.
    /// </summary>
    private static UsagePage[] _LOOKUP_TABLES {
        get { return new UsagePage[] {
            new UsagePage {
                // This is the only built-in page, so a lookup on any other page number gets the
                // hex fallback.
                PageId = 0x01, // Generic Desktop
                PageName = "Generic Desktop",
                UsageNames = new Dictionary<uint, string>() {
                    { 0x00, "Undefined" },
                    { 0x01, "Pointer" },
                    { 0x02, "Mouse" },
                    { 0x03, "Reserved" },
                    { 0x04, "Joystick" },
                    { 0x05, "Game Pad" },
                    { 0x06, "Keyboard" },
                    { 0x07, "Keypad" },
                    { 0x08, "Multi-axis Controller" },
                    { 0x30, "X" },
                    { 0x31, "Y" },
                    { 0x32, "Z" },
                    { 0x33, "Rx" },
                    { 0x34, "Ry" },
                    { 0x35, "Rz" },
                    { 0x36, "Slider" },
                    { 0x37, "Dial" },
                    { 0x38, "Wheel" },
                    { 0x39, "Hat Switch" },
                    { 0x3A, "Counted Buffer" },
                    { 0x3B, "Byte Count" },
                    { 0x3C, "Motion Wakeup" },
                    // 0x3D missing from table
                    { 0x40, "Vx" },
                    { 0x41, "Vy" },
                    { 0x42, "Vz" },
                    { 0x43, "Vbrx" },
                    { 0x44, "Vbry" },
                    { 0x45, "Vbrz" },
                    { 0x46, "Vno" },
                    { 0x80, "System Control" },
                    { 0x81, "System Power Down" },
                    { 0x82, "System Sleep" },
                    { 0x83, "System Wake Up" },
                    { 0x84, "System Context Menu" },
                    { 0x85, "System Main Menu" },
                    { 0x86, "System App Menu" },
                    { 0x87, "System Menu Help" },
                    { 0x88, "System Menu Exit" },
                    { 0x89, "System Menu Select" },
                    { 0x8A, "System Menu Right" },
                    { 0x8B, "System Menu Left" },
                    { 0x8C, "System Menu Up" },
                    { 0x8D, "System Menu Down" },
                    // 0x8E-0x8F missing from table
                    { 0x90, "D-pad Up" },
                    { 0x91, "D-pad Down" },
                    { 0x92, "D-pad Right" },
                    { 0x93, "D-pad Left" }
                },
            }
        };}
    }
}
