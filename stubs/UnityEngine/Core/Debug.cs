// Stand-in for UnityEngine.Debug: each call writes one line to standard error; warnings and errors are marked.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        static void Write(LogType type, string message)
        {
            string text = (message ?? "null").Replace("\r\n", " | ").Replace("\n", " | ");
            string prefix = type == LogType.Warning ? "Warning: " : type == LogType.Error ? "Error: " : type == LogType.Exception ? "Exception: " : "";
            Console.Error.WriteLine(prefix + text);
            EngineHost.RaiseLogged(type, text);
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message) { Write(LogType.Log, Text(message)); }

        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }

        public static void LogWarning(object message) { Write(LogType.Warning, Text(message)); }

        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }

        public static void LogError(object message) { Write(LogType.Error, Text(message)); }

        /// <summary>
        /// The context argument is ignored here. Unity uses it to select that object when the
        /// message is clicked in the Console.
        /// </summary>
        public static void LogError(object message, Object context) { Write(LogType.Error, Text(message)); }

        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            // Only the first stack-trace line is kept, whereas Unity logs the whole trace.
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + " " + FirstFrame(exception));
        }

        static string FirstFrame(Exception e)
        {
            string trace = e.StackTrace ?? "";
            int nl = trace.IndexOf('\n');
            return (nl >= 0 ? trace.Substring(0, nl) : trace).Trim();
        }
    }
}
