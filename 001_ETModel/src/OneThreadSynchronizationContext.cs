using System;
using System.Collections.Concurrent;
using System.Threading;

namespace ETModel
{
    /// <summary>
    /// Continuations posted from any thread run on the main thread in Update; one posted from the
    /// main thread itself runs at once.
    /// </summary>
    public class OneThreadSynchronizationContext : SynchronizationContext
    {
        public static OneThreadSynchronizationContext Instance { get; } = new OneThreadSynchronizationContext();

        private readonly int mainThreadId = Environment.CurrentManagedThreadId;

        private readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        public void Update()
        {
            while (this.queue.TryDequeue(out Action action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        /// <summary>
        /// Queues the action for Update, also when posted from the main thread (so it runs after
        /// what is running now).
        /// </summary>
        public void PostNext(Action action)
        {
            this.queue.Enqueue(action);
        }

        public override void Post(SendOrPostCallback callback, object state)
        {
            if (Environment.CurrentManagedThreadId == this.mainThreadId)
            {
                callback(state);
                return;
            }

            this.queue.Enqueue(() => callback(state));
        }
    }
}
