using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Lets at most Count workers run at once; work under one name runs one after another, in the
    /// order it asked. Wait hands out a CorWorker, and disposing it frees the slot for the next.
    /// </summary>
    public class CorExecutor
    {
        private readonly int count;
        private readonly HashSet<string> running = new HashSet<string>();
        private readonly LinkedList<(string Name, ETTask<CorWorker> Task)> waiting = new LinkedList<(string, ETTask<CorWorker>)>();

        public CorExecutor(int count)
        {
            this.count = Math.Max(1, count);
        }

        /// <summary>
        /// No worker runs and none waits.
        /// </summary>
        public bool Empty => this.running.Count == 0 && this.waiting.Count == 0;

        public ETTask<CorWorker> Wait(string name)
        {
            ETTask<CorWorker> task = ETTask.Create<CorWorker>(true);
            this.waiting.AddLast((name, task));
            this.Next();
            return task;
        }

        public string Snapshot()
        {
            return $"[running {this.running.Count}/{this.count}, waiting {this.waiting.Count}]";
        }

        internal void Release(string name)
        {
            this.running.Remove(name);
            this.Next();
        }

        /// <summary>
        /// Starts every waiter whose name is free while slots last; they resume after the lists are settled.
        /// </summary>
        private void Next()
        {
            List<(string Name, ETTask<CorWorker> Task)> started = new List<(string, ETTask<CorWorker>)>();
            LinkedListNode<(string Name, ETTask<CorWorker> Task)> node = this.waiting.First;
            while (node != null && this.running.Count < this.count)
            {
                LinkedListNode<(string Name, ETTask<CorWorker> Task)> next = node.Next;
                if (this.running.Add(node.Value.Name))
                {
                    this.waiting.Remove(node);
                    started.Add(node.Value);
                }
                node = next;
            }

            foreach ((string name, ETTask<CorWorker> task) in started)
            {
                task.SetResult(new CorWorker(this, name));
            }
        }
    }

    public class CorWorker : IDisposable
    {
        private CorExecutor executor;
        private readonly string name;

        public CorWorker(CorExecutor executor, string name)
        {
            this.executor = executor;
            this.name = name;
        }

        public void Dispose()
        {
            this.executor?.Release(this.name);
            this.executor = null;
        }
    }
}
