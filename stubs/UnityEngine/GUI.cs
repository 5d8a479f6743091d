// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent, GUISkin, Event, TextAnchor, Gizmos): nothing is drawn.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyle { public TextAnchor alignment; }

    /// <summary>
    /// Each call gives a fresh default style, so settings made on it are not kept and any name is
    /// accepted, whereas Unity returns the skin's own style for that name.
    /// </summary>
    public class GUISkin { public GUIStyle GetStyle(string name) => new GUIStyle(); }

    public class GUIContent
    {
        public string text, tooltip;
        public Texture image;
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip; }
    }

    public class GUILayoutOption { }

    // The key event of this OnGUI pass ("return", "up", "down"), which the host sets for one frame.
    public class Event
    {
        public string key;
        public static Event current { get; set; } = new Event();
        public static Event KeyboardEvent(string key) => new Event { key = key };
        public override bool Equals(object o) => o is Event e && key != null && key == e.key;
        public override int GetHashCode() => key == null ? 0 : key.GetHashCode();
    }

    // Nothing is drawn: each pass records its labels, windows and buttons for the host's screen line; a button answers true
    // once when the host clicks its text; the focused text field takes the text that the host types.
    public static class GUI
    {
        public delegate void WindowFunction(int id);
        public static Color color = Color.white, contentColor = Color.white;
        public static GUISkin skin { get; } = new GUISkin();
        /// <summary>
        /// Always empty here, while Unity gives the tooltip of the control under the mouse.
        /// </summary>
        public static string tooltip => "";
        public static readonly System.Collections.Generic.List<string> drawn = new System.Collections.Generic.List<string>();
        public static string clicked, typed;
        static string nextName, focused;

        // Engine: before and after each OnGUI pass.
        internal static void BeginPass() { drawn.Clear(); }
        internal static void EndPass() { clicked = null; Event.current = new Event(); }
        internal static void reset() { EndPass(); typed = focused = null; }

        public static void Label(Rect r, string text, GUIStyle style = null) { drawn.Add(text); }
        public static bool Button(Rect r, string text) => press(text);
        public static string TextField(Rect r, string text)
        {
            string name = nextName;
            nextName = null;
            if (name != null && name == focused && typed != null) { text = typed; typed = null; }
            drawn.Add("[" + text + "]");
            return text;
        }
        /// <summary>
        /// The rect comes back unchanged, so DragWindow never moves a window, unlike Unity, which
        /// returns the dragged rect.
        /// </summary>
        public static Rect Window(int id, Rect r, WindowFunction func, string title) { drawn.Add("window " + title); func(id); return r; }
        public static void DragWindow() { }
        /// <summary>
        /// The scroll position is returned as given and never moves, whereas Unity returns it
        /// changed by the user's scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Rect r, Vector2 scroll, Rect view) => scroll;
        public static void EndScrollView() { }
        public static void SetNextControlName(string name) { nextName = name; }
        public static void FocusControl(string name) { focused = name; }
        public static string GetNameOfFocusedControl() => focused ?? "";

        internal static bool press(string text)
        {
            drawn.Add("<" + text + ">");
            if (clicked == null || clicked != text) return false;
            clicked = null;
            return true;
        }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] o) => GUI.press(text);
        public static bool Button(GUIContent content, params GUILayoutOption[] o) => GUI.press(content.text);
        public static void Label(string text, params GUILayoutOption[] o) { GUI.drawn.Add(text); }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] o) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] o) { }
        public static void EndVertical() { }
        public static GUILayoutOption Width(float w) => new GUILayoutOption();
        public static GUILayoutOption Height(float h) => new GUILayoutOption();
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
