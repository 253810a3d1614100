// Stand-in for UnityEngine.Random (Unity engine): random numbers drawn from one System.Random.
namespace UnityEngine
{
    public sealed class Random
    {
        private static readonly System.Random Source = new System.Random();

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value
        {
            get
            {
                lock (Source)
                {
                    return Source.Next(0, (1 << 24) + 1) / (float)(1 << 24);
                }
            }
        }

        /// <summary>An int in [min, max): max is excluded; equal bounds give min; reversed bounds give (max, min].</summary>
        public static int Range(int min, int max)
        {
            lock (Source)
            {
                if (min < max)
                {
                    return Source.Next(min, max);
                }
                if (min == max)
                {
                    return min;
                }
                return Source.Next(max + 1, min + 1);
            }
        }
    }
}
