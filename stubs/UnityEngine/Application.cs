// Stand-in for Unity's UnityEngine.Application (written from the game's calls).
namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; } = -1;
        public static void Quit() => Engine.applicationQuit();
        /// <summary>
        /// Opens nothing here; Unity opens the URL in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { }

        internal static void raise(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
        internal static void reset() { logMessageReceived = null; targetFrameRate = -1; }
    }
}
