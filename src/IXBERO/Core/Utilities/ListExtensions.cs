using System;
using System.Collections.Generic;

namespace IXBERO.Core.Utilities
{
    public static class ListExtensions
    {
        /// <summary>
        /// A random element (engine random), or the default when the list is empty.
        /// </summary>
        public static T PickRandom<T>(this List<T> list)
        {
            if (list.Count == 0)
            {
                return default(T);
            }
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>
        /// The elements that match, in order, as a new list.
        /// </summary>
        public static List<T> Where<T>(this List<T> list, Func<T, bool> predicate)
        {
            return list.FindAll(item => predicate(item));
        }
    }
}
