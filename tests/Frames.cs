using System.Diagnostics;
using System.Threading;
using ETModel;

namespace Tests
{
    public static class Frames
    {
        /// <summary>
        /// Pumps the frame loop (Game.Update, with the main-thread continuations) until the task ends
        /// or ms pass; true when it ended.
        /// </summary>
        public static bool Pump(ETTask task, long ms = 10000)
        {
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            Stopwatch watch = Stopwatch.StartNew();
            while (!task.IsCompleted && watch.ElapsedMilliseconds < ms)
            {
                Thread.Sleep(1);
                Game.Update();
            }
            return task.IsCompleted;
        }
    }
}
