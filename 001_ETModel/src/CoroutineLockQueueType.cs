using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The queues of one lock type by key; Total counts the operations running or waiting in them.
    /// </summary>
    public class CoroutineLockQueueType : Dictionary<long, CoroutineLockQueue>
    {
        public int Total { get; set; }

        public bool Empty => this.Count == 0;

        public ETTask<CoroutineLock> Wait(long key, string name)
        {
            if (!this.TryGetValue(key, out CoroutineLockQueue queue))
            {
                queue = new CoroutineLockQueue(this, key);
                this.Add(key, queue);
            }

            return queue.Wait(name);
        }
    }
}
