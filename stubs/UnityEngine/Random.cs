// Stand-in for Unity's UnityEngine.Random (written from the game's calls).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();
        // int: max exclusive (a reversed range gives (max, min]); float: [min, max].
        public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min - rng.Next(min - max);
        public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();
    }
}
