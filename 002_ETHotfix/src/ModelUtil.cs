/*
 * Loop helpers that tolerate null: a null collection or callback makes the call a no-op. Func
 * overloads stop at the first true, Action overloads visit every element, and dictionary overloads
 * pass keys only.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class ModelUtil
    {
        /// <summary>
        /// Visits every key of the DData; values are never passed to action.
        /// </summary>
        public static void Foreach(DData data, Action<string> action)
        {
            if (data == null || action == null) return;
            foreach (var key in data.Keys)
            {
                action(key);
            }
        }
        /// <summary>
        /// Returning true from func ends the loop early, as when a match is found. The result is
        /// not returned to the caller.
        /// </summary>
        public static void Foreach<T>(HashSet<T> data, Func<T, bool> func)
        {
            if (data == null || func == null) return;
            foreach (var d in data)
            {
                if (func(d)) return;
            }
        }

        /// <summary>
        /// Changing the set inside action makes the enumerator throw InvalidOperationException.
        /// </summary>
        public static void Foreach<T>(HashSet<T> data, Action<T> action)
        {
            if (data == null || action == null) return;
            foreach (var entity in data)
            {
                action(entity);
            }
        }
        
        /// <summary>
        /// Same early exit as the set overload, applied to the dictionary's keys.
        /// </summary>
        public static void Foreach<T, K>(Dictionary<T, K> data, Func<T, bool> func)
        {
            if (data == null || func == null) return;
            foreach (var d in data.Keys)
            {
                if (func(d)) return;
            }
        }
        public static void Foreach<T, K>(Dictionary<T, K> data, Action<T> action)
        {
            if (data == null || action == null) return;
            foreach (var d in data.Keys)
            {
                action(d);
            }
        }
    }
}
