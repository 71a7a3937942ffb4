using System.Collections.Generic;
using System.ComponentModel;

namespace ETModel
{
    /// <summary>
    /// Hands out one shared PropertyChangedEventArgs per name. Entries are never removed, and the
    /// lock lets several threads call Get. A null name throws from Dictionary.
    /// </summary>
    public class PropertyChangedEventArgsPool
    {
        public Dictionary<string, PropertyChangedEventArgs> Args;

        public static PropertyChangedEventArgsPool I = new PropertyChangedEventArgsPool();

        public PropertyChangedEventArgsPool()
        {
            Args = new Dictionary<string, PropertyChangedEventArgs>();
        }
        public PropertyChangedEventArgs Get(string name)
        {
            lock (Args)
            {
                if (Args.TryGetValue(name, out PropertyChangedEventArgs v))
                {
                    return v;
                }
                Args.Add(name, new PropertyChangedEventArgs(name));
                return Args[name];
            }
        }
    }
}
