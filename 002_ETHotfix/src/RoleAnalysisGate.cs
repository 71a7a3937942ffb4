/*
 * Limits concurrent work to a fixed number of distinct keys. TryEnter returns a disposable lease,
 * or null when the limit is reached or the key is already held, and disposing the lease frees the
 * slot. Every change to the key set happens under a lock on that set.
 */
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public sealed class RoleAnalysisGate
    {
        private readonly int limit;
        private readonly HashSet<string> active = new HashSet<string>(StringComparer.Ordinal);

        public RoleAnalysisGate(int limit)
        {
            if (limit < 1) throw new ArgumentOutOfRangeException("limit");
            this.limit = limit;
        }

        public IDisposable TryEnter(string key)
        {
            lock (active)
            {
                if (active.Count >= limit || !active.Add(key)) return null;
                return new Lease(this, key);
            }
        }

        private sealed class Lease : IDisposable
        {
            private RoleAnalysisGate owner;
            private readonly string key;

            public Lease(RoleAnalysisGate owner, string key)
            {
                this.owner = owner;
                this.key = key;
            }

            public void Dispose()
            {
                // Exchange clears the owner atomically, so a second Dispose returns early and
                // never removes a key that a later lease has entered again.
                var gate = System.Threading.Interlocked.Exchange(ref owner, null);
                if (gate == null) return;
                lock (gate.active) gate.active.Remove(key);
            }
        }
    }
}
