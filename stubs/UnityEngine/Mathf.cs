// Stand-in for UnityEngine.Mathf (Unity engine): float maths with Unity's rounding and clamping rules.
using System;

namespace UnityEngine
{
    public struct Mathf
    {
        /// <summary>Unity's rule: equal within a millionth of the larger magnitude (or a tiny epsilon near 0).</summary>
        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
        }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                return min;
            }
            if (value > max)
            {
                return max;
            }
            return value;
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        public static float Floor(float f)
        {
            return (float)Math.Floor(f);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }

        public static int CeilToInt(float f)
        {
            return (int)Math.Ceiling(f);
        }

        /// <summary>Halves go to the even neighbour, as in Unity: Round(2.5f) is 2.</summary>
        public static float Round(float f)
        {
            return (float)Math.Round(f);
        }

        /// <summary>Halves go to the even neighbour, as in Unity: RoundToInt(3.5f) is 4.</summary>
        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }

        public static float Pow(float f, float p)
        {
            return (float)Math.Pow(f, p);
        }

        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }

        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        /// <summary>The smallest of the values; 0 when none are given, as in Unity.</summary>
        public static int Min(params int[] values)
        {
            if (values.Length == 0)
            {
                return 0;
            }
            int min = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (values[i] < min)
                {
                    min = values[i];
                }
            }
            return min;
        }
    }
}
