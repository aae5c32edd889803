using System.Diagnostics;

internal static class LinuxDebugLog {
	/// <summary>
	/// Calls to these methods are removed entirely unless LINUXDEBUG is defined, so arguments are
	/// not even evaluated in normal builds.
	/// </summary>
	[Conditional("LINUXDEBUG")]
	public static void LogDebug(object c) {
		// A null argument logs just the prefix.
		Rewired.Logger.Log($"[LINUXDEBUG] {(c ?? string.Empty)}");
	}
	
	[Conditional("LINUXDEBUG")]
	public static void LogDebugWarning(object c) {
		Rewired.Logger.LogWarning($"[LINUXDEBUG] {(c ?? string.Empty)}");
	}
	
	[Conditional("LINUXDEBUG")]
	public static void LogDebugError(object c) {
		Rewired.Logger.LogError($"[LINUXDEBUG] {(c ?? string.Empty)}");
	}
}
