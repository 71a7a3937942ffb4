using System;
using System.Collections.Generic;

namespace ETModel
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Visits each pair; the action must not add or remove keys.
        /// </summary>
        public static void Foreach<K, V>(this Dictionary<K, V> dictionary, Action<K, V> action)
        {
            foreach (KeyValuePair<K, V> pair in dictionary)
            {
                action(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Stops at the first pair for which func returns true.
        /// </summary>
        public static void Foreach<K, V>(this Dictionary<K, V> dictionary, Func<K, V, bool> func)
        {
            foreach (KeyValuePair<K, V> pair in dictionary)
            {
                if (func(pair.Key, pair.Value))
                {
                    return;
                }
            }
        }

        public static void Foreach<K, V>(this Dictionary<K, V> dictionary, Action<K> action)
        {
            foreach (K key in dictionary.Keys)
            {
                action(key);
            }
        }
    }
}
