/*
 * Pools recycled components by their concrete type, keeping each type's instances in a
 * ComponentQueue child. Types tied to a collectible load context get one dictionary per context,
 * held in a ConditionalWeakTable so that unloading the context can drop its queues. All other
 * types share m_Dictionary. Fetch takes from a queue or creates a new instance, and Recycle
 * reparents the component to the pool and enqueues it. Each dictionary is locked while it is read
 * or changed.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;

namespace ETModel
{
    public class ObjectPool: Component
    {
        private readonly ConditionalWeakTable<AssemblyLoadContext, Dictionary<Type, ComponentQueue>> m_CollectibleDictionaries = new();
        /// <summary>
        /// Weak references let Clear reach every per-context dictionary still alive without keeping
        /// any of them alive; dead entries are pruned in ClearDictionaries.
        /// </summary>
        private readonly List<WeakReference<Dictionary<Type, ComponentQueue>>> m_CollectibleDictionaryReferences = new();
        private readonly Dictionary<Type, ComponentQueue> m_Dictionary = new Dictionary<Type, ComponentQueue>();

        private Dictionary<Type, ComponentQueue> CreateCollectibleDictionary(AssemblyLoadContext _)
        {
            Dictionary<Type, ComponentQueue> dictionary = new Dictionary<Type, ComponentQueue>();
            lock (m_CollectibleDictionaryReferences)
            {
                m_CollectibleDictionaryReferences.Add(new WeakReference<Dictionary<Type, ComponentQueue>>(dictionary));
            }

            return dictionary;
        }

        /// <summary>
        /// Removing the table entry drops the pool's strong link to that context's queues; the weak
        /// reference stays until the dictionary is collected.
        /// </summary>
        internal void RemoveCollectibleDictionary(AssemblyLoadContext loadContext)
        {
            if (loadContext != null)
            {
                m_CollectibleDictionaries.Remove(loadContext);
            }
        }

        public string Name { get; set; }

        private void ResolveDictionary(Type type, ref Dictionary<Type, ComponentQueue> dictionary)
        {
            AssemblyLoadContext loadContext = CollectibleTypeContext.Get(type);
            if (loadContext != null)
            {
                // On first use for a context, GetValue creates the dictionary and registers it in
                // the weak list.
                dictionary = m_CollectibleDictionaries.GetValue(loadContext, CreateCollectibleDictionary);
            }
        }

        private void ClearDictionaries()
        {
            lock (m_CollectibleDictionaryReferences)
            {
                // Iterates backwards so that RemoveAt does not shift entries that have not been
                // visited yet.
                for (int i = m_CollectibleDictionaryReferences.Count - 1; i >= 0; i--)
                {
                    if (!m_CollectibleDictionaryReferences[i].TryGetTarget(out Dictionary<Type, ComponentQueue> dictionary))
                    {
                        m_CollectibleDictionaryReferences.RemoveAt(i);
                        continue;
                    }

                    Clear(dictionary);
                }
            }
        }

        private Dictionary<Type, ComponentQueue> GetDictionary(Type type)
        {
            Dictionary<Type, ComponentQueue> dictionary = m_Dictionary;
            ResolveDictionary(type, ref dictionary);

            return dictionary;
        }

        public Component Fetch(Type type)
        {
            Dictionary<Type, ComponentQueue> dictionary = GetDictionary(type);
            
            Component comp = null;
            lock (dictionary)
            {
                if (dictionary.TryGetValue(type, out var queue))
                {
                    if (queue.Count > 0)
                    {
                        comp = queue.Dequeue();
                    }
                }
            }

            if (comp == null)
            {
                // A missing queue and an empty queue both end here; the type needs a public
                // parameterless constructor.
                comp = (Component) Activator.CreateInstance(type);
            }

            comp.IsFromPool = true;
            return comp;
        }

        public T Fetch<T>() where T : Component
        {
            return (T) this.Fetch(typeof (T));
        }

        public void Recycle(Component obj)
        {
            // The component is reparented to the pool before it is queued, so the pool owns it
            // while it is idle.
            obj.Parent = this;
            
            Type type = obj.GetType();

            Dictionary<Type, ComponentQueue> dictionary = GetDictionary(type);
            
            lock (dictionary)
            {
                if (!dictionary.TryGetValue(type, out var queue))
                {
                    // Queues are created only on the first recycle of a type; Fetch never creates
                    // one.
                    queue = new ComponentQueue(type.Name) { Parent = this };
                    dictionary.Add(type, queue);
                }

                queue.Enqueue(obj);
            }
        }

        public void Clear()
        {
            Clear(m_Dictionary);
            ClearDictionaries();
        }

        private void Clear(Dictionary<Type, ComponentQueue> dictionary)
        {
            lock (dictionary)
            {
                foreach (var item in dictionary)
                {
                    item.Value.IsFromPool = false;
                    // Each queue is disposed and then the dictionary is emptied, so the next
                    // Recycle of any type starts a new queue.
                    item.Value.Dispose();
                }

                dictionary.Clear();
            }
        }
    }
}
