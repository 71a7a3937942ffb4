// Stand-in for the ObjectCloner library's internal clone cache (no registry serves it).
// Only what the project calls: a per-type cache that the hot-reload unload can drop per load context.
using System;
using System.Collections.Concurrent;
using System.Runtime.Loader;

namespace ObjectCloner.Internal
{
    public static class DeepCloneInternal
    {
        internal static readonly ConcurrentDictionary<Type, Delegate> TypeCache = new ConcurrentDictionary<Type, Delegate>();

        public static void RemoveCollectibleTypeCache(AssemblyLoadContext loadContext)
        {
            foreach (Type type in TypeCache.Keys)
            {
                if (AssemblyLoadContext.GetLoadContext(type.Assembly) == loadContext)
                {
                    TypeCache.TryRemove(type, out _);
                }
            }
        }
    }
}
