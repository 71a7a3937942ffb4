using System;
using System.Collections.Generic;

namespace ETModel
{
    [ObjectSystem]
    public class TimerComponentUpdateSystem : UpdateSystem<TimerComponent>
    {
        public override void Update(TimerComponent self)
        {
            self.Update();
        }
    }

    /// <summary>
    /// Timers on the game clock (DateMgr.Game, in milliseconds), so a shifted or scaled clock moves
    /// them too. Timers due at the same time run in the order they were added.
    /// </summary>
    public class TimerComponent : SingleComponent<TimerComponent>
    {
        private readonly Dictionary<long, Timer> timers = new Dictionary<long, Timer>();

        private readonly SortedDictionary<long, List<long>> timerIds = new SortedDictionary<long, List<long>>();

        private readonly List<long> dueIds = new List<long>();

        private long nextTime = long.MaxValue;

        public long Now => DateMgr.Game.GetMillisecond();

        public void Update()
        {
            long now = this.Now;
            if (now < this.nextTime)
            {
                return;
            }

            // Ids are taken out before any runs, so a timer added while running waits for the next Update.
            while (this.timerIds.Count > 0)
            {
                KeyValuePair<long, List<long>> first = default;
                foreach (KeyValuePair<long, List<long>> kv in this.timerIds)
                {
                    first = kv;
                    break;
                }

                if (first.Key > now)
                {
                    break;
                }

                this.dueIds.AddRange(first.Value);
                this.timerIds.Remove(first.Key);
            }

            this.nextTime = this.timerIds.Count > 0 ? this.NextKey() : long.MaxValue;
            foreach (long id in this.dueIds)
            {
                if (!this.timers.Remove(id, out Timer timer))
                {
                    continue;
                }

                try
                {
                    timer.Run(false);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }

                timer.Dispose();
            }

            this.dueIds.Clear();
        }

        private long NextKey()
        {
            foreach (long key in this.timerIds.Keys)
            {
                return key;
            }

            return long.MaxValue;
        }

        private long Add(long delayMs, TimerType type, object callback)
        {
            long time = this.Now + delayMs;
            Timer timer = Timer.Create(type, time, callback, null, IdGenerater.GenerateInstanceId());
            this.timers.Add(timer.InstanceId, timer);
            if (!this.timerIds.TryGetValue(time, out List<long> list))
            {
                list = new List<long>();
                this.timerIds.Add(time, list);
            }

            list.Add(timer.InstanceId);
            this.nextTime = Math.Min(this.nextTime, time);
            return timer.InstanceId;
        }

        /// <summary>
        /// True when the time has come; false when the wait ends early (the component is disposed).
        /// </summary>
        public ETTask<bool> WaitAsync(long delayMs)
        {
            ETTask<bool> task = ETTask.Create<bool>(true);
            this.Add(delayMs, TimerType.OnceWaitTimer, task);
            return task;
        }

        /// <summary>
        /// Runs the callback after the delay; the id returned removes it before that.
        /// </summary>
        public long Delay(long delayMs, Action callback)
        {
            return this.Add(delayMs, TimerType.Timer, callback);
        }

        public void Remove(long id)
        {
            if (this.timers.Remove(id, out Timer timer))
            {
                timer.Dispose();
            }
        }

        /// <summary>
        /// After the game clock was changed: the timers due on the new clock run now.
        /// </summary>
        public void Reset()
        {
            this.nextTime = long.MinValue;
            this.Update();
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            foreach (Timer timer in new List<Timer>(this.timers.Values))
            {
                timer.Run(true);
                timer.Dispose();
            }

            this.timers.Clear();
            this.timerIds.Clear();
        }
    }
}
