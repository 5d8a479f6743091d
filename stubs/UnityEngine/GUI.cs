// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent, GUISkin, Event, TextAnchor, Gizmos): nothing is drawn.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyle { public TextAnchor alignment; }

    public class GUISkin { public GUIStyle GetStyle(string name) => new GUIStyle(); }

    public class GUIContent
    {
        public string text, tooltip;
        public Texture image;
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip; }
    }

    public class GUILayoutOption { }

    public class Event
    {
        public static Event current { get; } = new Event();
        public static Event KeyboardEvent(string key) => new Event();
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        public static Color color = Color.white, contentColor = Color.white;
        public static GUISkin skin { get; } = new GUISkin();
        public static string tooltip => "";
        public static void Label(Rect r, string text, GUIStyle style = null) { }
        public static bool Button(Rect r, string text) => false;
        public static string TextField(Rect r, string text) => text;
        public static Rect Window(int id, Rect r, WindowFunction func, string title) => r;
        public static void DragWindow() { }
        public static Vector2 BeginScrollView(Rect r, Vector2 scroll, Rect view) => scroll;
        public static void EndScrollView() { }
        public static void SetNextControlName(string name) { }
        public static void FocusControl(string name) { }
        public static string GetNameOfFocusedControl() => "";
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] o) => false;
        public static bool Button(GUIContent content, params GUILayoutOption[] o) => false;
        public static void Label(string text, params GUILayoutOption[] o) { }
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
