/*
 * Keeps a list of delegates per message name. On Publish it calls each one that converts to the
 * Action type matching the publish call's type arguments. Subscribe and Unsubscribe edit the lists
 * in place, while Publish walks a copied array. Dispose empties both the handlers and ExceptEvent.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A battle field's message bus: handlers subscribe under a message name and every Publish of
    /// that name calls those whose argument types match, in the order they subscribed. A handler
    /// added or removed during a Publish takes effect from the next one.
    /// ExceptEvent holds the names a battle process marks as exceptions.
    /// </summary>
    public class MsgManager : IDisposable
    {
        /// <summary>
        /// Handlers are stored untyped and checked only at each Publish. A handler subscribed as
        /// Action&lt;SubUnit, SubUnit, int&gt; is skipped, not called, by Publish&lt;SubUnit,
        /// SubUnit, long&gt;.
        /// </summary>
        private readonly Dictionary<string, List<Delegate>> m_Handlers = new Dictionary<string, List<Delegate>>();

        public readonly HashSet<string> ExceptEvent = new HashSet<string>();

        public void Subscribe(string name, Delegate handler)
        {
            // A null handler is ignored, while a handler subscribed twice is added twice and runs
            // twice per Publish.
            if (handler == null)
            {
                return;
            }
            if (!m_Handlers.TryGetValue(name, out List<Delegate> list))
            {
                list = new List<Delegate>();
                m_Handlers.Add(name, list);
            }
            list.Add(handler);
        }

        public void Unsubscribe(string name, Delegate handler)
        {
            // List.Remove takes out only the first matching entry, so a double subscription needs
            // two calls. An unknown name or handler does nothing.
            if (m_Handlers.TryGetValue(name, out List<Delegate> list))
            {
                list.Remove(handler);
            }
        }

        private Delegate[] Get(string name)
        {
            // A name never subscribed, or with all its handlers removed, gives null and the
            // publish ends there.
            if (!m_Handlers.TryGetValue(name, out List<Delegate> list) || list.Count == 0)
            {
                return null;
            }
            // A copy is returned, so a Subscribe or Unsubscribe made by a running handler does not
            // change the array the current Publish walks.
            return list.ToArray();
        }

        public void Publish(string name)
        {
            Delegate[] handlers = Get(name);
            if (handlers == null) return;
            foreach (Delegate d in handlers)
            {
                (d as Action)?.Invoke();
            }
        }

        public void Publish<A>(string name, A a)
        {
            Delegate[] handlers = Get(name);
            if (handlers == null) return;
            foreach (Delegate d in handlers)
            {
                (d as Action<A>)?.Invoke(a);
            }
        }

        public void Publish<A, B>(string name, A a, B b)
        {
            Delegate[] handlers = Get(name);
            if (handlers == null) return;
            foreach (Delegate d in handlers)
            {
                (d as Action<A, B>)?.Invoke(a, b);
            }
        }

        public void Publish<A, B, C>(string name, A a, B b, C c)
        {
            Delegate[] handlers = Get(name);
            if (handlers == null) return;
            foreach (Delegate d in handlers)
            {
                (d as Action<A, B, C>)?.Invoke(a, b, c);
            }
        }

        public void Publish<A, B, C, D>(string name, A a, B b, C c, D d)
        {
            Delegate[] handlers = Get(name);
            if (handlers == null) return;
            foreach (Delegate h in handlers)
            {
                (h as Action<A, B, C, D>)?.Invoke(a, b, c, d);
            }
        }

        public void Dispose()
        {
            m_Handlers.Clear();
            ExceptEvent.Clear();
        }
    }
}
