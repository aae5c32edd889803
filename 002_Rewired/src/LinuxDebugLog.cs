/*
 * Tags messages with a LINUXDEBUG prefix and forwards them to Rewired's logger at info, warning or
 * error level.
 */
using System.Diagnostics;

internal static class LinuxDebugLog {
	/// <summary>
	/// Calls vanish, arguments included, unless LINUXDEBUG is defined where they are compiled.
	/// </summary>
	[Conditional("LINUXDEBUG")]
	public static void LogDebug(object message) {
		Rewired.Logger.Log($"[LINUXDEBUG] {(message ?? string.Empty)}");
	}
	
	[Conditional("LINUXDEBUG")]
	public static void LogDebugWarning(object message) {
		Rewired.Logger.LogWarning($"[LINUXDEBUG] {(message ?? string.Empty)}");
	}
	
	[Conditional("LINUXDEBUG")]
	public static void LogDebugError(object message) {
		Rewired.Logger.LogError($"[LINUXDEBUG] {(message ?? string.Empty)}");
	}
}
