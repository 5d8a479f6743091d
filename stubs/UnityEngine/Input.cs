// Stand-in for Unity's UnityEngine.Input: reads the state that the host sets each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; private set; }
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;
        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => up.Contains(k);
        public static bool GetMouseButtonDown(int b) => down.Contains(KeyCode.Mouse0 + b);
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;

        // Engine-facing: the host sets device state, the engine ends each frame.
        public static void SetKey(KeyCode k, bool isDown)
        {
            if (isDown) { if (held.Add(k)) down.Add(k); }
            else if (held.Remove(k)) up.Add(k);
        }
        public static void SetMouse(Vector3 pos) => mousePosition = pos;
        public static void SetAxis(string name, float v) => axes[name] = v;
        public static void EndFrame() { down.Clear(); up.Clear(); }
        // A new program start holds no key or button, and the mouse and axes rest.
        internal static void reset() { held.Clear(); down.Clear(); up.Clear(); axes.Clear(); mousePosition = Vector3.zero; }
    }
}
