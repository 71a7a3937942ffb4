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
        /// The value under both keys, or the default when either is missing.
        /// </summary>
        public static V Get<K1, K2, V>(this Dictionary<K1, Dictionary<K2, V>> dictionary, K1 key1, K2 key2)
        {
            return dictionary.TryGetValue(key1, out Dictionary<K2, V> inner) && inner.TryGetValue(key2, out V value) ? value : default;
        }

        /// <summary>
        /// Appends the value to the list under the key, starting the list on first use.
        /// </summary>
        public static void Add<K, V>(Dictionary<K, List<V>> dictionary, K key, V value)
        {
            if (!dictionary.TryGetValue(key, out List<V> list))
            {
                list = new List<V>();
                dictionary.Add(key, list);
            }

            list.Add(value);
        }
    }
}
