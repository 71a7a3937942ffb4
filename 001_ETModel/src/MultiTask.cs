using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace ETModel
{
    /// <summary>
    /// Waits for a batch of tasks that already run side by side. Run ends when every one has
    /// ended, then rethrows the first exception any of them ended with.
    /// </summary>
    public sealed class MultiTask : IDisposable
    {
        private readonly List<ETTask> tasks = new List<ETTask>();

        public static MultiTask Create()
        {
            return new MultiTask();
        }

        public void Add(ETTask task)
        {
            this.tasks.Add(task);
        }

        public async ETTask Run()
        {
            Exception first = null;
            foreach (ETTask task in this.tasks)
            {
                try
                {
                    await task;
                }
                catch (Exception e)
                {
                    first ??= e;
                }
            }

            if (first != null)
            {
                ExceptionDispatchInfo.Capture(first).Throw();
            }
        }

        public void Dispose()
        {
            this.tasks.Clear();
        }
    }
}
