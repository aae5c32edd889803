/*
 * Decides whether a controller with a given vendor and product id should be skipped, using the
 * SDL_GAMECONTROLLER_IGNORE_DEVICES and SDL_GAMECONTROLLER_IGNORE_DEVICES_EXCEPT environment
 * variables. The lists are honored only when the native Steam API library can be called. The first
 * query probes the library once, caches the answer and, on success, parses both variables into
 * PidVid lists. Later queries read only the cached flag and the lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rewired;

internal static class ControllerIgnoreList {
	private const string SteamLibraryName = "libsteam_api";

	/// <summary>
	/// Decimal form of hex 28DE. While the except list is in use, devices with this vendor id are
	/// never ignored.
	/// </summary>
	private const ushort SteamVendorId = 10462;

	private static readonly List<PidVid> ignoredDevices = new List<PidVid>();

	private static readonly List<PidVid> ignoredDevicesExcept = new List<PidVid>();

	private static bool steamApiAvailable;

	/// <summary>
	/// Set before probing so the probe runs only once, and so the ParseDeviceList calls made while
	/// loading see the cached result instead of probing again.
	/// </summary>
	private static bool steamApiChecked;

	[DllImport("libsteam_api", EntryPoint = "SteamAPI_IsSteamRunning")]
	private static extern bool IsSteamRunningNative();

	private static bool IsSteamApiAvailable {
		get {
			if (steamApiChecked) {
				return steamApiAvailable;
			}
			steamApiChecked = true;
			try {
				// The return value is discarded; the call only proves that the library and its
				// entry point load. Any exception leaves the API marked unavailable.
				IsSteamRunningNative();
				steamApiAvailable = true;
			} catch {
			}
			if (steamApiAvailable) {
				LoadIgnoreLists();
			}
			return steamApiAvailable;
		}
	}

	internal static bool IsDeviceIgnored(ushort vendorId, ushort productId) {
		if (!IsSteamApiAvailable) {
			return false;
		}
		int count = ignoredDevicesExcept.Count;
		// A non-empty except list turns the rules into an allow list: every device is ignored
		// except Steam's own vendor and the listed ids, and the plain ignore list is not
		// consulted.
		if (count > 0) {
			if (vendorId == SteamVendorId) {
				return false;
			}
			for (int i = 0; i < count; i++) {
				PidVid pidVid = ignoredDevicesExcept[i];
				if (pidVid.productId == productId && pidVid.vendorId == vendorId) {
					return false;
				}
			}
			return true;
		}
		count = ignoredDevices.Count;
		for (int j = 0; j < count; j++) {
			PidVid pidVid = ignoredDevices[j];
			if (pidVid.productId == productId && pidVid.vendorId == vendorId) {
				return true;
			}
		}
		return false;
	}

	internal static void EnsureInitialized() {
		_ = IsSteamApiAvailable;
	}

	internal static void LoadIgnoreLists() {
		ParseDeviceList(Environment.GetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES"), ignoredDevices);
		ParseDeviceList(Environment.GetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES_EXCEPT"), ignoredDevicesExcept);
	}

	private static void ParseDeviceList(string value, List<PidVid> list) {
		if (!IsSteamApiAvailable) {
			return;
		}
		// Reloading replaces any earlier entries; an unset or empty variable leaves the list
		// empty.
		list.Clear();
		if (!string.IsNullOrEmpty(value)) {
			string[] array = value.Split(',');
			if (array.Length != 0) {
				for (int i = 0; i < array.Length; i++) {
					string text = array[i];
					// Example: "0x28DE/0x1142" becomes "28DE/1142", then "28DE1142". Only entries
					// left with exactly eight hex digits are kept.
					text = System.Text.RegularExpressions.Regex.Replace(text, "0x", "");
					text = System.Text.RegularExpressions.Regex.Replace(text, "[^a-fA-F0-9]", "");
					if (string.IsNullOrEmpty(text) || text.Length != 8) {
						continue;
					}
					PidVid item;
					try {
						// The last four digits go in as the first constructor argument and the
						// first four as the second, so "28DE1142" yields PidVid(0x1142, 0x28DE).
						item = new PidVid(ushort.Parse(text.Substring(4, 4), System.Globalization.NumberStyles.AllowHexSpecifier), ushort.Parse(text.Substring(0, 4), System.Globalization.NumberStyles.AllowHexSpecifier));
					} catch (Exception) {
						continue;
					}
					list.Add(item);
				}
			}
		}
	}
}
