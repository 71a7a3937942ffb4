using System;

namespace ETModel
{
    public enum TimerType
    {
        Timer,
        OnceWaitTimer,
        RepeatedTimer,
        Loop,
    }

    /// <summary>
    /// One entry of a timer component: a wait (its task gets true when the time comes, false when
    /// it ends otherwise), a callback (or its fail callback), or a repeated callback run Count
    /// times every Time milliseconds, ending with its end callback.
    /// </summary>
    public class Timer : IDisposable
    {
        public long InstanceId { get; private set; }

        public TimerType Type { get; private set; }

        public long Time { get; private set; }

        public int Count { get; set; }

        private object callback;

        private Action failCallBack;

        public static Timer Create(TimerType type, long time, object callback, Action failCallBack, long instanceId)
        {
            return new Timer { Type = type, Time = time, callback = callback, failCallBack = failCallBack, InstanceId = instanceId };
        }

        public static Timer Create(long time, int count, Action callback, Action endCallback, long instanceId)
        {
            return new Timer { Type = TimerType.RepeatedTimer, Time = time, Count = count, callback = callback, failCallBack = endCallback, InstanceId = instanceId };
        }

        /// <summary>
        /// fail: the timer ends without its time having come (cancelled, or its owner disposed).
        /// </summary>
        public void Run(bool fail)
        {
            switch (this.callback)
            {
                case ETTask<bool> task:
                    this.callback = null;
                    task.SetResult(!fail);
                    break;
                case Action action when this.Type == TimerType.RepeatedTimer:
                    if (!fail)
                    {
                        action();
                    }

                    if (fail || this.Count <= 0)
                    {
                        this.failCallBack?.Invoke();
                    }

                    break;
                case Action action:
                    if (fail)
                    {
                        this.failCallBack?.Invoke();
                    }
                    else
                    {
                        action();
                    }

                    break;
            }
        }

        public void Dispose()
        {
            this.InstanceId = 0;
            this.callback = null;
            this.failCallBack = null;
        }
    }
}
