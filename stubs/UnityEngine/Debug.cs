// Stand-in for the Unity engine (assembly UnityEngine): the console, whose messages go to standard output and to
// Application.logMessageReceived, and the application's settings.
namespace UnityEngine {
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Application {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath { get { return System.IO.Path.Combine(System.AppContext.BaseDirectory, "PersistentData"); } }

        internal static void Report(object message, LogType type) {
            string text = message == null ? "Null" : message.ToString();
            System.Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            // Only an exception gets a stack trace in this stub. Unity also passes one to
            // logMessageReceived for ordinary log calls.
            string stackTrace = message is System.Exception e ? e.StackTrace ?? string.Empty : string.Empty;
            if (logMessageReceived != null) logMessageReceived(text, stackTrace, type);
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Application.Report(message, LogType.Log);
        }

        public static void LogWarning(object message) {
            Application.Report(message, LogType.Warning);
        }

        public static void LogError(object message) {
            Application.Report(message, LogType.Error);
        }
    }
}
