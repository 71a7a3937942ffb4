using System.Collections.Generic;

namespace ETModel
{
    public static class ListHelper
    {
        /// <summary>
        /// Whether the list holds the value; a null list holds nothing.
        /// </summary>
        public static bool Contains<T>(IList<T> list, T value)
        {
            return list != null && list.IndexOf(value) >= 0;
        }
    }
}
