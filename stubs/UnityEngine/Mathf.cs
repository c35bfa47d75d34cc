// Stand-in for Unity's Mathf and Random. Random is a seedable System.Random (StandIn.Seed or Random.InitState).
// Leaves out noise, interpolation, trigonometry and rotation helpers.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Mathf wraps System.Math and MathF; Random uses one System.Random seeded with 0.
    /// </summary>
    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int value) => Math.Abs(value);
        public static float Ceil(float f) => MathF.Ceiling(f);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        /// <summary>
        /// Empty input throws here, where Unity returns 0.
        /// </summary>
        public static int Max(params int[] values) => values.Max();
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Sqrt(float f) => MathF.Sqrt(f);

        public static float PingPong(float t, float length)
        {
            t -= MathF.Floor(t / (length * 2f)) * length * 2f;
            return length - Math.Abs(t - length);
        }
    }

    public static class Random
    {
        private static System.Random _random = new System.Random(0);

        public static void InitState(int seed) => _random = new System.Random(seed);

        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : _random.Next(minInclusive, maxExclusive);

        /// <summary>
        /// Unity can return maxInclusive; here only float rounding reaches it, since NextDouble
        /// stays below 1.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)_random.NextDouble() * (maxInclusive - minInclusive);
    }
}
