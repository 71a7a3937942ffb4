/*
 * Finds the collectible AssemblyLoadContext that a type depends on, or null when there is none,
 * and caches the answer for each type. Resolution first checks the type's own assembly. It then
 * checks the element type, then each generic argument in order, and finally the declaring type.
 * Every sub-type is resolved through Get, so each one lands in the cache too.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;

namespace ETModel
{
    internal static class CollectibleTypeContext
    {
        /// <summary>
        /// ConditionalWeakTable holds its keys weakly, so caching a Type here does not keep a
        /// collectible context from unloading.
        /// </summary>
        private static readonly ConditionalWeakTable<Type, CacheEntry> s_Cache = new();

        private sealed class CacheEntry
        {
            public readonly AssemblyLoadContext LoadContext;

            public CacheEntry(AssemblyLoadContext loadContext)
            {
                LoadContext = loadContext;
            }
        }

        public static AssemblyLoadContext Get(Type type)
        {
            return s_Cache.GetValue(type, CreateCacheEntry).LoadContext;
        }

        private static CacheEntry CreateCacheEntry(Type type)
        {
            return new CacheEntry(Resolve(type));
        }
        
        private static AssemblyLoadContext Resolve(Type type)
        {
            AssemblyLoadContext loadContext = AssemblyLoadContext.GetLoadContext(type.Assembly);
            if (loadContext?.IsCollectible == true)
            {
                return loadContext;
            }
            
            // Example: for List<Foo>[] where Foo comes from a collectible context, the array's
            // assembly is not collectible, so this recurses into List<Foo>. That reaches the
            // generic argument Foo and returns Foo's context.
            if (type.HasElementType && (loadContext = Get(type.GetElementType())) != null)
            {
                return loadContext;
            }      
            
            if(type.IsGenericType)
            {
                foreach(var t in type.GetGenericArguments())
                {
                    if ((loadContext = Get(t)) != null)
                    {
                        return loadContext;
                    }
                }
            }
            
            // The declaring type is tried last; returning null means no collectible context was
            // found anywhere in the chain.
            return type.DeclaringType != null ? Get(type.DeclaringType) : null;
        }
    }
}
