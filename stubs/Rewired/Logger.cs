// Stand-in for Rewired's core library (Rewired_Core): the logger, which writes to the engine's console.
namespace Rewired {
    public static class Logger {
        public static void Log(object message, bool requiredThreadSafety = false) {
            UnityEngine.Debug.Log(message);
        }

        public static void LogWarning(object message, bool requiredThreadSafety = false) {
            UnityEngine.Debug.LogWarning(message);
        }

        public static void LogError(object message, bool requiredThreadSafety = false) {
            UnityEngine.Debug.LogError(message);
        }
    }
}
