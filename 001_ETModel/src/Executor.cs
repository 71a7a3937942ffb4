using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ETModel
{
    /// <summary>
    /// Runs actions away from the frame thread; the actions under one key run one after another, in
    /// the order they came. An action that throws is logged. Wait resumes its caller on the frame
    /// thread once its action has run.
    /// </summary>
    public class Executor
    {
        public static Executor I { get; } = new Executor();

        private readonly Dictionary<string, Task> tails = new Dictionary<string, Task>();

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

        private Task Enqueue(Action action, string key)
        {
            lock (this.tails)
            {
                this.tails.TryGetValue(key, out Task tail);
                Task next = (tail ?? Task.CompletedTask).ContinueWith(_ =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }
                }, TaskScheduler.Default);
                this.tails[key] = next;
                return next;
            }
        }
    }
}
