using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A list kept sorted by a key (ascending or descending) that holds at most limit entries: an
    /// entry past the last place is dropped. Equal keys keep the order they came in.
    /// </summary>
    public class LimitSortedList<T> : List<T>
    {
        private readonly int m_Limit;
        private readonly Func<T, ulong> m_Key;
        private readonly bool m_Ascending;

        public LimitSortedList(int limit, Func<T, ulong> key, bool ascending)
        {
            this.m_Limit = limit;
            this.m_Key = key;
            this.m_Ascending = ascending;
        }

        public new void Add(T item)
        {
            ulong key = this.m_Key(item);
            int index = this.Count;
            while (index > 0 && (this.m_Ascending ? this.m_Key(this[index - 1]) > key : this.m_Key(this[index - 1]) < key))
            {
                index--;
            }

            if (index >= this.m_Limit)
            {
                return;
            }

            this.Insert(index, item);
            if (this.Count > this.m_Limit)
            {
                this.RemoveAt(this.Count - 1);
            }
        }
    }
}
