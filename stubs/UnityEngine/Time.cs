// Stand-in for Unity's UnityEngine.Time: a fixed 1/60 s frame, scaled by timeScale, so runs repeat.
namespace UnityEngine
{
    public static class Time
    {
        const float frame = 1f / 60f;
        static double t;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => frame * timeScale;
        public static float fixedDeltaTime => deltaTime;
        public static float unscaledDeltaTime => frame;
        public static float time => (float)t;

        internal static void advance() { t += deltaTime; }
        internal static void reset() { t = 0; timeScale = 1f; }
    }
}
