using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Base of the small pooled value objects: Take(true) reuses an idle instance, and Dispose puts
    /// an instance that came from the pool back into it.
    /// </summary>
    public abstract class Pool<T> : IDisposable where T : Pool<T>, new()
    {
        private static readonly Stack<T> s_Idle = new Stack<T>();

        private bool m_IsPool;

        public static T Take(bool isPool = true)
        {
            T value = null;
            if (isPool)
            {
                lock (s_Idle)
                {
                    if (s_Idle.Count > 0)
                    {
                        value = s_Idle.Pop();
                    }
                }
            }

            value ??= new T();
            value.m_IsPool = isPool;
            return value;
        }

        public virtual void Dispose()
        {
            if (!this.m_IsPool)
            {
                return;
            }

            this.m_IsPool = false;
            lock (s_Idle)
            {
                if (s_Idle.Count < Pools.PoolSize)
                {
                    s_Idle.Push((T) this);
                }
            }
        }
    }
}
