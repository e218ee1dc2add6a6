// Stand-in for the engine's UnityEngine.Random (math only).
using System;

namespace UnityEngine
{
    public static partial class Random
    {
        private static System.Random generator = new System.Random();

        // Sets the seed so that later draws repeat.
        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // Both ends can be returned.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = (float)(generator.Next(0, 0x1000000 + 1) / (double)0x1000000);
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // The maximum is excluded. With the ends swapped the range is (max, min]; equal ends give min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive < minInclusive)
            {
                return generator.Next(maxExclusive + 1, minInclusive + 1);
            }
            return maxExclusive == minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
        }
    }
}
