// Stand-in for Unity's UnityEngine.Random: deterministic global generator (fixed default seed, re-seedable with InitState).
using System;

namespace UnityEngine {
    public static class Random {
        const int DefaultSeed = 12345;
        static System.Random s_Rng = new System.Random(DefaultSeed);

        public static void InitState(int seed) {
            s_Rng = new System.Random(seed);
        }

        // Uniform in [0, 1], both ends included.
        public static float value { get { return s_Rng.Next(0x1000001) / (float)0x1000000; } }

        public static float Range(float minInclusive, float maxInclusive) {
            float t = value;
            if (t >= 1f) return maxInclusive;
            float r = minInclusive + (maxInclusive - minInclusive) * t;
            return Math.Clamp(r, Math.Min(minInclusive, maxInclusive), Math.Max(minInclusive, maxInclusive));
        }

        // [min, max) when min < max; (max, min] when max < min; min when equal.
        public static int Range(int minInclusive, int maxExclusive) {
            if (minInclusive < maxExclusive) return (int)(minInclusive + NextLong((long)maxExclusive - minInclusive));
            if (minInclusive > maxExclusive) return (int)(minInclusive - NextLong((long)minInclusive - maxExclusive));
            return minInclusive;
        }

        static long NextLong(long range) { return s_Rng.NextInt64(range); }

        public static Vector2 insideUnitCircle {
            get {
                double phi = s_Rng.NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(value);
                return new Vector2((float)(r * Math.Cos(phi)), (float)(r * Math.Sin(phi)));
            }
        }
    }
}
