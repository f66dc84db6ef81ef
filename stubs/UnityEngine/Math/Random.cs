// Stand-in for UnityEngine.Random (Unity engine API): written from the game's calls, backed by System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static int s_Seed = Environment.TickCount;
        static System.Random s_Rng = new System.Random(s_Seed);

        public static int seed
        {
            get => s_Seed;
            set { s_Seed = value; s_Rng = new System.Random(value); }
        }

        // 0..1 inclusive.
        public static float value => (float)(s_Rng.Next(0, 16777217) / 16777216.0);

        // min inclusive, max exclusive; min when max <= min.
        public static int Range(int min, int max) => max <= min ? min : s_Rng.Next(min, max);

        // min and max inclusive.
        public static float Range(float min, float max) => min + (max - min) * value;

        public static Vector2 insideUnitCircle
        {
            get
            {
                float r = (float)Math.Sqrt(value), a = value * 2f * Mathf.PI;
                return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a));
            }
        }
    }
}
