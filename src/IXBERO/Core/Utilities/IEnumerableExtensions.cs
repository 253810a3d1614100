using System;
using System.Collections.Generic;

namespace IXBERO.Core.Utilities
{
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// The element with the smallest key (max false) or the largest (max true); the first such
        /// on a tie, the default when there are none.
        /// </summary>
        public static T MinOrMaxObject<T>(this IEnumerable<T> source, Func<T, int> key, bool max)
        {
            T best = default(T);
            int bestKey = 0;
            bool found = false;

            foreach (T item in source)
            {
                int itemKey = key(item);
                if (!found || (max ? itemKey > bestKey : itemKey < bestKey))
                {
                    best = item;
                    bestKey = itemKey;
                    found = true;
                }
            }
            return best;
        }
    }
}
