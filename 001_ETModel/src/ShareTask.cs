using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 任务管理器: shared loading by key. Wait asks the loader for the keys nobody is waiting on
    /// yet and completes when SetResult names them (loaded or not); every waiter of a key shares
    /// one load. A null key has nothing to wait for.
    /// </summary>
    public class ShareTask
    {
        private Action<List<string>> loader;
        private readonly Dictionary<string, ETTask> waiting = new Dictionary<string, ETTask>();

        private ShareTask(Action<List<string>> loader)
        {
            this.loader = loader;
        }

        public static ShareTask Create(Action<List<string>> loader = null)
        {
            return new ShareTask(loader);
        }

        /// <summary>
        /// Later loads go to this loader (the code reloaded); the loads under way end as before.
        /// </summary>
        public void Rebind(Action<List<string>> loader)
        {
            this.loader = loader;
        }

        public ETTask Wait(string guid)
        {
            return this.Wait(new[] { guid });
        }

        public async ETTask Wait(IEnumerable<string> guids)
        {
            List<ETTask> tasks = new List<ETTask>();
            List<string> news = null;
            foreach (string guid in guids)
            {
                if (guid == null)
                {
                    continue;
                }

                if (!this.waiting.TryGetValue(guid, out ETTask task))
                {
                    task = ETTask.Create();
                    this.waiting.Add(guid, task);
                    news ??= new List<string>();
                    news.Add(guid);
                }

                tasks.Add(task);
            }

            if (news != null)
            {
                this.loader?.Invoke(news);
            }

            foreach (ETTask task in tasks)
            {
                await task;
            }
        }

        /// <summary>
        /// Ends the waits of the keys (their load is over).
        /// </summary>
        public void SetResult(IEnumerable<string> guids)
        {
            foreach (string guid in guids)
            {
                if (guid != null && this.waiting.Remove(guid, out ETTask task))
                {
                    task.SetResult();
                }
            }
        }
    }
}
