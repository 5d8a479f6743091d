// Stand-in for Unity's UnityEngine.Screen, Resolution and Cursor (written from the game's calls).
namespace UnityEngine
{
    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class Screen
    {
        // The player keeps the screen settings in PlayerPrefs and starts with them.
        public static int width => PlayerPrefs.GetInt("Screenmanager Resolution Width", 1280);
        public static int height => PlayerPrefs.GetInt("Screenmanager Resolution Height", 720);
        public static bool fullScreen
        {
            get => PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode", 0) == 1;
            set => PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", value ? 1 : 0);
        }
        /// <summary>
        /// This is a fixed list. Unity lists the display's supported modes.
        /// </summary>
        public static Resolution[] resolutions => new[] {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
        /// <summary>
        /// This only stores the values. Unity also switches the display mode.
        /// </summary>
        public static void SetResolution(int w, int h, bool full)
        {
            PlayerPrefs.SetInt("Screenmanager Resolution Width", w);
            PlayerPrefs.SetInt("Screenmanager Resolution Height", h);
            fullScreen = full;
        }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { }
    }
}
