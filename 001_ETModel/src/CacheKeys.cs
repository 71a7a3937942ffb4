using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Builds the keys a value of each kind (battle type...) is kept under: one map per prefix,
    /// each key made once.
    /// </summary>
    public static class CacheKeys
    {
        public static CacheKeyMap GetBuilder(string prefix)
        {
            return new CacheKeyMap(prefix);
        }
    }

    public class CacheKeyMap
    {
        private readonly string prefix;

        private readonly Dictionary<int, string> keys = new Dictionary<int, string>();

        public CacheKeyMap(string prefix)
        {
            this.prefix = prefix;
        }

        public string Get(int type)
        {
            lock (this.keys)
            {
                if (!this.keys.TryGetValue(type, out string key))
                {
                    // prefix then the type ("seed3"): the key form is guessed.
                    key = this.prefix + type;
                    this.keys[type] = key;
                }
                return key;
            }
        }
    }
}
