using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Sorts lists in place by a key or a comparison: ascending (true, the default) in the order
    /// given, or the reverse of it (false).
    /// </summary>
    public static partial class SortHelper
    {
        public static void SortQ<T>(this IList<T> list, Func<T, ulong> key, bool ascending = true)
        {
            SortQ(list, (lhs, rhs) => key(lhs).CompareTo(key(rhs)), ascending);
        }

        /// <summary>
        /// Sorts the array's values in place, as a list of them.
        /// </summary>
        public static void SortQ<T>(this ArrayX<T> array, Func<T, ulong> key, bool ascending = true)
        {
            SortQ(new ArraySegment<T>(array.Array, 0, array.Count), key, ascending);
        }

        public static void SortQ<T>(this IList<T> list, Comparison<T> comparison, bool ascending = true)
        {
            T[] array = new T[list.Count];
            list.CopyTo(array, 0);
            Array.Sort(array, ascending? comparison : (lhs, rhs) => comparison(rhs, lhs));
            for (int i = 0; i < array.Length; ++i)
            {
                list[i] = array[i];
            }
        }
    }
}
