// Stand-in for the NPBehave library's Blackboard (no registry serves the library): the values a
// running behaviour tree's nodes share, by key.
using System.Collections.Generic;

namespace NPBehave
{
    public class Blackboard
    {
        private readonly Dictionary<string, object> m_Data = new Dictionary<string, object>();

        public void Set<T>(string key, T value)
        {
            m_Data[key] = value;
        }

        /// <summary>
        /// The value under the key, or the type's default when the key is unset or holds
        /// another type.
        /// </summary>
        public T Get<T>(string key)
        {
            return m_Data.TryGetValue(key, out object value) && value is T t ? t : default;
        }
    }
}
