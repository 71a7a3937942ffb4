using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// The operations on one key: the one running (its name is Peek) and the ones waiting, in order.
    /// </summary>
    public class CoroutineLockQueue
    {
        private readonly CoroutineLockQueueType owner;

        private readonly long key;

        private readonly Queue<(string name, ETTask<CoroutineLock> task)> waiters = new Queue<(string, ETTask<CoroutineLock>)>();

        private string current;

        public CoroutineLock Holder { get; private set; }

        public CoroutineLockQueue(CoroutineLockQueueType owner, long key)
        {
            this.owner = owner;
            this.key = key;
        }

        public int Count => this.waiters.Count + (this.Holder != null ? 1 : 0);

        public string Peek()
        {
            return this.current;
        }

        public string[] ToArray()
        {
            IEnumerable<string> waiting = this.waiters.Select(w => w.name);
            return (this.Holder != null ? waiting.Prepend(this.current) : waiting).ToArray();
        }

        public ETTask<CoroutineLock> Wait(string name)
        {
            ETTask<CoroutineLock> task = ETTask.Create<CoroutineLock>(true);
            this.waiters.Enqueue((name, task));
            this.owner.Total++;
            if (this.Holder == null)
            {
                this.Notify();
            }

            return task;
        }

        /// <summary>
        /// Ends the running operation's hold; force: it has not disposed its lock (stuck), and its
        /// later dispose will do nothing.
        /// </summary>
        public void Release(bool force)
        {
            if (this.Holder == null)
            {
                return;
            }

            if (force)
            {
                Log.Warning($"coroutine lock {this.key} taken from {this.current}");
            }

            this.Holder = null;
            this.current = null;
            this.owner.Total--;
        }

        /// <summary>
        /// With the key free, the next waiter gets it; with none left the queue goes away.
        /// </summary>
        public void Notify()
        {
            if (this.Holder != null)
            {
                return;
            }

            if (this.waiters.Count == 0)
            {
                this.owner.Remove(this.key);
                return;
            }

            (string name, ETTask<CoroutineLock> task) = this.waiters.Dequeue();
            this.current = name;
            this.Holder = new CoroutineLock(this);
            task.SetResult(this.Holder);
        }
    }
}
