using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Several values per key, keys kept in order.
    /// </summary>
    public class MultiMap<T, K>
    {
        private readonly SortedDictionary<T, List<K>> m_Dictionary = new SortedDictionary<T, List<K>>();

        public SortedDictionary<T, List<K>> GetDictionary()
        {
            return this.m_Dictionary;
        }

        public void Add(T key, K value)
        {
            if (!this.m_Dictionary.TryGetValue(key, out List<K> list))
            {
                list = new List<K>();
                this.m_Dictionary.Add(key, list);
            }

            list.Add(value);
        }

        public bool Remove(T key)
        {
            return this.m_Dictionary.Remove(key);
        }

        public void Clear()
        {
            this.m_Dictionary.Clear();
        }

        /// <summary>
        /// The values of the key; an empty list when it has none.
        /// </summary>
        public List<K> this[T key] => this.m_Dictionary.TryGetValue(key, out List<K> list) ? list : new List<K>();
    }
}
