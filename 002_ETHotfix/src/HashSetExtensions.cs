using System;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// The HashSet loops of ModelUtil in the extension form the battle code calls them in.
    /// </summary>
    public static class HashSetExtensions
    {
        public static void Foreach<T>(this HashSet<T> data, Action<T> action)
        {
            ModelUtil.Foreach(data, action);
        }

        /// <summary>
        /// Stops at the first item for which func returns true.
        /// </summary>
        public static void Foreach<T>(this HashSet<T> data, Func<T, bool> func)
        {
            ModelUtil.Foreach(data, func);
        }
    }
}
