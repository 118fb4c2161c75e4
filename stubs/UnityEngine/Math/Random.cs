// Stand-in for Unity's Random (UnityEngine): one seeded generator (a System.Random) shared by the game.
using System;

namespace UnityEngine
{
    public static class Random
    {
        // Seeded from the clock at start, as Unity does, unless UNITY_RANDOM_SEED gives the seed (for a run that repeats its draws).
        private static int _seed = int.TryParse(Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED"), out int setting) ? setting : Environment.TickCount;
        /// <summary>
        /// A given seed yields a different sequence here than in Unity, whose generator is a
        /// xorshift rather than System.Random.
        /// </summary>
        private static System.Random _generator = new System.Random(_seed);

        public static int seed
        {
            get { return _seed; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            _seed = seed;
            _generator = new System.Random(seed);
        }

        // A float in [0, 1], both ends included.
        public static float value
        {
            get { return _generator.Next(0, 0x1000001) / (float)0x1000000; }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = _generator.NextDouble() * Math.PI * 2.0;
                double radius = Math.Sqrt(value);
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        // A float in [minInclusive, maxInclusive].
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // An int in [minInclusive, maxExclusive); min when both are equal; in (max, min] when max is below min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive)
            {
                return (int)(minInclusive + (long)(_generator.NextDouble() * ((long)maxExclusive - minInclusive)));
            }
            if (maxExclusive == minInclusive)
            {
                return minInclusive;
            }
            return (int)(minInclusive - (long)(_generator.NextDouble() * ((long)minInclusive - maxExclusive)));
        }
    }
}
