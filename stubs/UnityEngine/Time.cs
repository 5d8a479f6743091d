// Stand-in for Unity's UnityEngine.Time: a fixed 1/60 s frame, scaled by timeScale, so runs repeat. The physics steps
// at a fixed 1/60 s of game time whatever the time scale, as Unity's does.
namespace UnityEngine
{
    public static class Time
    {
        const float frame = 1f / 60f;
        static double t, fixedDue;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => frame * timeScale;
        public static float fixedDeltaTime => frame;
        public static float unscaledDeltaTime => frame;
        public static float time => (float)t;

        internal static void advance() { t += deltaTime; fixedDue += deltaTime; }
        // True once for each fixed step that the game time of the frames so far has come to.
        internal static bool nextFixedStep()
        {
            if (fixedDue < frame - 1e-6) return false;
            fixedDue -= frame;
            return true;
        }
        internal static void reset() { t = fixedDue = 0; timeScale = 1f; }
    }
}
