// Stand-in for Unity's UnityEngine.Debug and LogType: one line per message on stdout, then Application.logMessageReceived.
using System;
using System.Globalization;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static bool raising;
        public static bool isDebugBuild => false;

        /// <summary>
        /// Plain messages reach logMessageReceived with an empty stack trace, where Unity by
        /// default passes the calling stack.
        /// </summary>
        public static void Log(object message) => write(LogType.Log, text(message), "");
        /// <summary>
        /// The context object is dropped here; Unity uses it to point at the object in the Editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => write(LogType.Warning, text(message), "");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => write(LogType.Error, text(message), "");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) =>
            write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, unityStack(exception.StackTrace ?? ""));

        // Unity writes a frame as "Type.Method () (at path:line)".
        static string unityStack(string trace) =>
            System.Text.RegularExpressions.Regex.Replace(trace, @"^\s*at (.*?)(?: in (.*):line (\d+))?\r?$",
                m => m.Groups[1].Value + (m.Groups[2].Success ? " (at " + m.Groups[2].Value + ":" + m.Groups[3].Value + ")" : ""),
                System.Text.RegularExpressions.RegexOptions.Multiline);

        static string text(object message) => message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture);

        static void write(LogType type, string message, string stackTrace)
        {
            string line = message;
            if (type == LogType.Exception && stackTrace != "") line += " (" + stackTrace.Split('\n')[0].Trim() + ")";
            Console.WriteLine((type == LogType.Log ? "[log] " : type == LogType.Warning ? "[warning] " : "[error] ") + line.Replace("\r", "").Replace("\n", "\\n"));
            if (raising) return;
            raising = true;
            try { Application.raise(message, stackTrace, type); }
            catch (Exception e) { Console.WriteLine("[error] " + e.GetType().Name + ": " + e.Message.Replace("\n", "\\n")); }
            finally { raising = false; }
        }
    }
}
