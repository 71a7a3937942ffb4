using System;

namespace ETModel
{
    /// <summary>
    /// Held while one operation runs on a key; disposing it hands the key to the next waiter.
    /// </summary>
    public class CoroutineLock : IDisposable
    {
        private CoroutineLockQueue queue;

        public CoroutineLock(CoroutineLockQueue queue)
        {
            this.queue = queue;
        }

        public void Dispose()
        {
            CoroutineLockQueue q = this.queue;
            this.queue = null;
            if (q == null || q.Holder != this)
            {
                return;
            }

            q.Release(false);
            q.Notify();
        }
    }
}
