using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// Keys made of a name and a suffix ("HadAtkTarget" + a unit id, an animation + "_Hit"); with
    /// cache, each key is made once and the same string handed out after.
    /// </summary>
    public static class SimpleString
    {
        private static readonly Dictionary<(string, string), string> s_Cache = new Dictionary<(string, string), string>();

        public static string GetString(string name, object suffix, bool cache = false)
        {
            string tail = suffix?.ToString();
            if (!cache)
                return name + tail;
            lock (s_Cache)
            {
                if (!s_Cache.TryGetValue((name, tail), out string key))
                {
                    key = name + tail;
                    s_Cache.Add((name, tail), key);
                }
                return key;
            }
        }
    }
}
