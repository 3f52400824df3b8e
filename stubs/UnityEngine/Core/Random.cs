// Stand-in for UnityEngine's Random (engine not available here).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        /// <summary>
        /// This is internal here but public in Unity, and it seeds System.Random, so a given seed
        /// does not reproduce Unity's sequence.
        /// </summary>
        internal static void InitState(int seed) => rng = new System.Random(seed);

        // Uniform in [0, 1], both ends included.
        public static float value => (float)(rng.Next(0x1000001) / 16777216.0);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return (int)(minInclusive + rng.NextInt64((long)maxExclusive - minInclusive));
            return (int)(minInclusive - rng.NextInt64((long)minInclusive - maxExclusive));
        }
    }
}
