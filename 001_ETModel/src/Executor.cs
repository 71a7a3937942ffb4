using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ETModel
{
    /// <summary>
    /// Runs actions away from the frame thread; the actions under one key run one after another, in
    /// the order they came. An action that throws is logged. Wait resumes its caller on the frame
    /// thread once its action has run. With diagnostics on, the actions are counted.
    /// </summary>
    public class Executor
    {
        public static Executor I { get; } = new Executor();

        private readonly Dictionary<string, Task> tails = new Dictionary<string, Task>();

        private int waitingCount;

        /// <summary>
        /// The actions queued and not yet run.
        /// </summary>
        public int Count => Volatile.Read(ref this.waitingCount);

        /// <summary>
        /// How many actions can run at once: the actions run on the thread pool, one per processor.
        /// </summary>
        public int ThreadNum => Environment.ProcessorCount;

        // Counted only while diagnostics are on (SetDiagnosticsEnabled).
        private volatile bool diagnosticsEnabled;
        private long queuedCount;
        private long doneCount;
        private long failedCount;

        /// <summary>
        /// Counting the actions (queued, run, failed) from now on, or no more; turning it on starts
        /// the counts from zero.
        /// </summary>
        public void SetDiagnosticsEnabled(bool enabled)
        {
            if (enabled && !this.diagnosticsEnabled)
            {
                Interlocked.Exchange(ref this.queuedCount, 0);
                Interlocked.Exchange(ref this.doneCount, 0);
                Interlocked.Exchange(ref this.failedCount, 0);
            }
            this.diagnosticsEnabled = enabled;
        }

        /// <summary>
        /// Whether counting is on, the keys that have had actions, and the counts.
        /// </summary>
        public DData GetDiagnostics()
        {
            int keys;
            lock (this.tails)
            {
                keys = this.tails.Count;
            }
            return new DData("Enabled", this.diagnosticsEnabled,
                "Keys", keys,
                "Queued", Interlocked.Read(ref this.queuedCount),
                "Done", Interlocked.Read(ref this.doneCount),
                "Failed", Interlocked.Read(ref this.failedCount));
        }

        public void Dispatch(Action action, string key)
        {
            this.Enqueue(action, key);
        }

        public ETTask Wait(Action action, string key)
        {
            ETTask task = ETTask.Create(true);
            this.Enqueue(action, key).ContinueWith(_ => OneThreadSynchronizationContext.Instance.Post(__ => task.SetResult(), null));
            return task;
        }

        /// <summary>
        /// An async action (BattleHelper.RunBattle's battle run): the caller resumes on the frame thread
        /// once the task it returns has ended, with the exception it ended with.
        /// </summary>
        public ETTask Wait(Func<ETTask> action, string key)
        {
            ETTask task = ETTask.Create(true);
            void End(Exception e) => OneThreadSynchronizationContext.Instance.Post(_ =>
            {
                if (e == null)
                    task.SetResult();
                else
                    task.SetException(e);
            }, null);
            this.Enqueue(() =>
            {
                ETTask run = null;
                try
                {
                    run = action();
                }
                catch (Exception e)
                {
                    End(e);
                    return;
                }
                run.OnCompleted(() =>
                {
                    try
                    {
                        run.GetResult();
                        End(null);
                    }
                    catch (Exception e)
                    {
                        End(e);
                    }
                });
            }, key);
            return task;
        }

        private Task Enqueue(Action action, string key)
        {
            lock (this.tails)
            {
                this.tails.TryGetValue(key, out Task tail);
                bool counted = this.diagnosticsEnabled;
                Interlocked.Increment(ref this.waitingCount);
                if (counted)
                {
                    Interlocked.Increment(ref this.queuedCount);
                }
                Task next = (tail ?? Task.CompletedTask).ContinueWith(_ =>
                {
                    Interlocked.Decrement(ref this.waitingCount);
                    try
                    {
                        action();
                        if (counted)
                        {
                            Interlocked.Increment(ref this.doneCount);
                        }
                    }
                    catch (Exception e)
                    {
                        if (counted)
                        {
                            Interlocked.Increment(ref this.failedCount);
                        }
                        Log.Error(e);
                    }
                }, TaskScheduler.Default);
                this.tails[key] = next;
                return next;
            }
        }
    }
}
