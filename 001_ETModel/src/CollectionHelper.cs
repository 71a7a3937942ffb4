using System.Collections.Generic;

namespace ETModel
{
    public static class CollectionHelper
    {
        /// <summary>
        /// The value under the key, or the default when the key is missing.
        /// </summary>
        public static V GetValue<K, V>(this Dictionary<K, V> dictionary, K key)
        {
            return dictionary.TryGetValue(key, out V value) ? value : default;
        }

        /// <summary>
        /// GetValue's other name: the value under the key, or the default when the key is missing.
        /// </summary>
        public static V Get<K, V>(this Dictionary<K, V> dictionary, K key)
        {
            return dictionary.GetValue(key);
        }

        /// <summary>
        /// The value under both keys, or the default when either is missing.
        /// </summary>
        public static V Get<K1, K2, V>(this Dictionary<K1, Dictionary<K2, V>> dictionary, K1 key1, K2 key2)
        {
            return dictionary.TryGetValue(key1, out Dictionary<K2, V> inner) && inner.TryGetValue(key2, out V value) ? value : default;
        }

        /// <summary>
        /// Adds to the value under the key, starting from 0 when the key is missing.
        /// </summary>
        public static void AddValue<K>(this Dictionary<K, int> dictionary, K key, int value)
        {
            dictionary.TryGetValue(key, out int old);
            dictionary[key] = old + value;
        }

        public static void AddValue<K>(this Dictionary<K, Fix64> dictionary, K key, Fix64 value)
        {
            dictionary.TryGetValue(key, out Fix64 old);
            dictionary[key] = old + value;
        }

        /// <summary>
        /// Scales the value under the key by the factor (an attribute bonus: 1.2 raises it by a fifth).
        /// </summary>
        public static void PlusValue<K>(this Dictionary<K, Fix64> dictionary, K key, Fix64 factor)
        {
            if (dictionary.TryGetValue(key, out Fix64 old))
            {
                dictionary[key] = old * factor;
            }
        }

        /// <summary>
        /// Appends the value to the list under the key, starting the list on first use.
        /// </summary>
        public static void Add<K, V>(this Dictionary<K, List<V>> dictionary, K key, V value)
        {
            if (!dictionary.TryGetValue(key, out List<V> list))
            {
                list = new List<V>();
                dictionary.Add(key, list);
            }

            list.Add(value);
        }

        /// <summary>
        /// Sets the value under both keys, starting the inner dictionary on first use.
        /// </summary>
        public static void Add<K1, K2, V>(this Dictionary<K1, Dictionary<K2, V>> dictionary, K1 key1, K2 key2, V value)
        {
            if (!dictionary.TryGetValue(key1, out Dictionary<K2, V> inner))
            {
                inner = new Dictionary<K2, V>();
                dictionary.Add(key1, inner);
            }

            inner[key2] = value;
        }

        /// <summary>
        /// Removes the value under both keys, and the inner dictionary once it is empty.
        /// </summary>
        public static bool Remove<K1, K2, V>(this Dictionary<K1, Dictionary<K2, V>> dictionary, K1 key1, K2 key2)
        {
            if (!dictionary.TryGetValue(key1, out Dictionary<K2, V> inner) || !inner.Remove(key2))
            {
                return false;
            }

            if (inner.Count == 0)
            {
                dictionary.Remove(key1);
            }

            return true;
        }

        /// <summary>
        /// Both hold the same keys with equal values (two nulls are the same; null and empty are not).
        /// </summary>
        public static bool IsSame<K, V>(Dictionary<K, V> lhs, Dictionary<K, V> rhs)
        {
            if (lhs == null || rhs == null)
            {
                return lhs == rhs;
            }

            if (lhs.Count != rhs.Count)
            {
                return false;
            }

            foreach (var kv in lhs)
            {
                if (!rhs.TryGetValue(kv.Key, out V value) || !EqualityComparer<V>.Default.Equals(kv.Value, value))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Disposes each value, then empties the dictionary (kept for reuse).
        /// </summary>
        public static void ClearAndDispose<K, V>(this Dictionary<K, V> dictionary) where V : System.IDisposable
        {
            foreach (var kv in dictionary)
            {
                kv.Value?.Dispose();
            }

            dictionary.Clear();
        }
    }
}
