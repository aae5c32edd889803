/*
 * Applies the display settings saved in PlayerPrefs before the first scene loads. Any missing
 * setting falls back to the monitor's current resolution and refresh rate, to fullscreen, or to a
 * vSync count of 1. The key constants let other code write the values that UpdateDisplay reads,
 * and UpdateDisplay can be called again to apply changed settings.
 */
using UnityEngine;

namespace core {
	public static class DisplayManager
	{
		[UnityEngine.RuntimeInitializeOnLoadMethodAttribute(UnityEngine.RuntimeInitializeLoadType.BeforeSceneLoad)]
		public static void OnBeforeLoadRuntimeMethod()
		{
			UpdateDisplay();
		}

		public static void UpdateDisplay() {
			int width = PlayerPrefs.GetInt(ScreenWidthKey_c, UnityEngine.Screen.currentResolution.width);
			int height = PlayerPrefs.GetInt(ScreenHeightKey_c, UnityEngine.Screen.currentResolution.height);
			int refresh = PlayerPrefs.GetInt(ScreenRefreshKey_c, UnityEngine.Screen.currentResolution.refreshRate);
			// A stored 0 means windowed, and any other stored value means fullscreen.
			bool fullscreen = PlayerPrefs.GetInt(FullscreenKey_c, 1) == 0 ? false : true;

			UnityEngine.Screen.SetResolution(width, height, fullscreen, refresh);

			UnityEngine.QualitySettings.vSyncCount = PlayerPrefs.GetInt(VSyncKey_c, 1);
		}

		public const string FullscreenKey_c = "IsFullscreen";
		public const string ScreenWidthKey_c = "ScreenWidth";
		public const string ScreenHeightKey_c = "ScreenHeight";
		public const string ScreenRefreshKey_c = "ScreenRefreshRate";
		public const string LetterboxRatioKey_c = "ScreenLetterboxRatio";
		public const string VSyncKey_c = "VSyncValue";
	}
}
