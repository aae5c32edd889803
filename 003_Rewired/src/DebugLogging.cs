
/// <summary>
/// Sends messages prefixed "[OSXDEBUG] " to Rewired.Logger as log, warning or error entries, with a
/// null message turned into an empty one.
/// </summary>
internal static class DebugLogging {
    /// <summary>
    /// Calls compile away, arguments included, unless the calling code defines OSXDEBUG.
    /// </summary>
    [System.Diagnostics.Conditional ("OSXDEBUG")]
    public static void LogDebugMessage(object message) {
        if (message == null) message = string.Empty;
        Rewired.Logger.Log("[OSXDEBUG] " + message, true);

    }

    [System.Diagnostics.Conditional ("OSXDEBUG")]
    public static void LogDebugWarning(object message) {
        if (message == null) message = string.Empty;
        Rewired.Logger.LogWarning("[OSXDEBUG] " + message, true);
    }

    [System.Diagnostics.Conditional("OSXDEBUG")]
    public static void LogDebugError(object message) {
        if (message == null) message = string.Empty;
        Rewired.Logger.LogError("[OSXDEBUG] " + message, true);
    }
}
