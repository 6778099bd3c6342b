// Stand-in for the Unity engine (UnityEngine): Random, a seeded pseudo-random source.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        /// <summary>A float in 0..1, both ends included.</summary>
        public static float value
        {
            get { return (float)(rng.Next(0, 16777217) / 16777216.0); }
        }

        /// <summary>A float in min..max, both ends included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>An int in min..max-1 (max excluded); min when max is not above min.</summary>
        public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }
    }
}
