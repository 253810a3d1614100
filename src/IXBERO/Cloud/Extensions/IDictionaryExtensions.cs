/*
 * Typed lookups on any IDictionary that return a caller-supplied default instead of throwing. A
 * missing key gives the default. In the converting getters, a value that Convert cannot turn into
 * the target type is logged through Unity and also gives the default. RemoveAll deletes every
 * entry that matches a predicate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace IXBERO.Cloud.Extensions
{
    /// <summary>
    /// Extretion methods related to IDictionary.
    /// </summary>
    ///
    public static class IDictionaryExtensions
    {
        /// <summary>
        /// This is a plain lookup with no conversion, so a present key always wins, even when its
        /// stored value is null or default(TValue).
        /// </summary>
        public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            TValue value;

            if (dictionary.TryGetValue(key, out value))
                return value;

            return defaultValue;
        }

        public static string GetString<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, string defaultValue)
        {
            TValue value;

            if (dictionary.TryGetValue(key, out value))
            {
                // The result starts as the default so that a failed conversion still returns it;
                // the other getters below follow the same pattern.
                var result = defaultValue;

                try
                {
                    // InvariantCulture formats numbers the same on every device locale, e.g. 1.5
                    // becomes "1.5" and never "1,5".
                    result = Convert.ToString(value, CultureInfo.InvariantCulture);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }

                return result;
            }

            return defaultValue;
        }

        /// <summary>
        /// A present key that holds null gives 0, not the default, because Convert.ToInt32 maps
        /// null to 0. A string such as "abc" throws, is logged, and the default is returned.
        /// </summary>
        public static int GetInt<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, int defaultValue)
        {
            TValue value;

            if (dictionary.TryGetValue(key, out value))
            {
                var result = defaultValue;

                try
                {
                    // Convert rounds fractional values to the nearest even integer, e.g. 2.5
                    // becomes 2 and 3.5 becomes 4. Values outside the int range throw
                    // OverflowException and fall back to the default.
                    result = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }

                return result;
            }

            return defaultValue;
        }

        public static long GetLong<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, long defaultValue)
        {
            TValue value;

            if (dictionary.TryGetValue(key, out value))
            {
                var result = defaultValue;

                try
                {
                    result = Convert.ToInt64(value, CultureInfo.InvariantCulture);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }

                return result;
            }

            return defaultValue;
        }

        public static bool GetBoolean<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, bool defaultValue)
        {
            TValue value;

            if (dictionary.TryGetValue(key, out value))
            {
                var result = defaultValue;

                try
                {
                    // A string must read "true" or "false" in any letter case. A numeric value
                    // counts as true when it is non-zero.
                    result = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }

                return result;
            }

            return defaultValue;
        }

        public static void RemoveAll<Key, Value>(this IDictionary<Key, Value> dict, Predicate<KeyValuePair<Key, Value>> predicate)
        {
            // Keys are collected first and removed afterwards, because many IDictionary
            // implementations reject changes while they are being enumerated.
            List<Key> keys = new List<Key>();
            foreach (var kvp in dict)
                if (predicate(kvp))
                    keys.Add(kvp.Key);

            foreach (var key in keys)
                dict.Remove(key);
        }
    }
}
