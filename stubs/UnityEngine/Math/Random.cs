// Stand-in for UnityEngine's Random: ranges and random colours from one shared System.Random the host can seed.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random();
        static readonly object s_Lock = new object();

        internal static void Seed(int seed) { lock (s_Lock) s_Rng = new System.Random(seed); }
        static float Next01() { lock (s_Lock) return (float)s_Rng.NextDouble(); }

        // Both ends can come out.
        public static float Range(float min, float max) { return min + (max - min) * Next01(); }

        // max is excluded; when max is not above min the answer is min.
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            lock (s_Lock) return min + s_Rng.Next(max - min);
        }

        // Any hue, saturation and value, alpha 1.
        public static Color ColorHSV() { return Color.HSVToRGB(Next01(), Next01(), Next01()); }
    }
}

namespace UnityEngine.Hosting
{
    // Lets the host or a test make UnityEngine.Random repeatable.
    public static class RandomState
    {
        public static void Seed(int seed) { UnityEngine.Random.Seed(seed); }
    }
}
