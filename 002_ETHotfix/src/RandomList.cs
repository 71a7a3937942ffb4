using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The items in an order drawn from the battle's random (each order equally likely), read by
    /// position; the source list is left as it is.
    /// </summary>
    public class RandomList<T>
    {
        private readonly List<T> m_Items;

        public RandomList(IEnumerable<T> items, RandomX random)
        {
            m_Items = new List<T>(items);
            for (int i = m_Items.Count - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                (m_Items[i], m_Items[j]) = (m_Items[j], m_Items[i]);
            }
        }

        /// <summary>
        /// How many items there are to take.
        /// </summary>
        public int UnUseCount => m_Items.Count;

        public T this[int index] => m_Items[index];
    }
}
