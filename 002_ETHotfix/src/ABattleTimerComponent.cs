/*
 * Schedules battle timers by absolute due time and runs them from Update. Timers live in m_Timers
 * by instance id, and their ids are filed in m_TimerIds under the due time. Update gathers every
 * due time, then every id filed under those times, and only then runs each id that is still in
 * m_Timers. Run either reschedules a timer or drops it from m_Timers, and then invokes it.
 * Removing a timer only takes it out of m_Timers; its stale id stays in m_TimerIds and is skipped
 * when its time comes.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Timer分三种
    /// 1、OnceTimer 一次性timer，主要用于Timer不频繁，每次预计的超时时间不一样, 超时后自动删除
    /// 2、OnceWaitTimer 一次性timer,await等待，超时或者取消等待后自动删除
    /// 3、RepeatedTimer 重复timer，用于需要频繁初始化的地方，比如SessionIdle Timer，每隔一段时间检查Session是否Idle了
    /// </summary>
    public abstract class ABattleTimerComponent : BattleComponent
    {
        /// <summary>
        /// Live timers by instance id; a timer counts as active only while it is in here.
        /// </summary>
        protected readonly Dictionary<long, Timer> m_Timers = new Dictionary<long, Timer>();

        /// <summary>
        /// Due time to timer ids; Update walks its dictionary in ascending key order and stops at
        /// the first future key.
        /// </summary>
        protected readonly MultiMap<long, long> m_TimerIds = new MultiMap<long, long>();

        /// <summary>
        /// Scratch queue of due times; it is filled and emptied within one Update.
        /// </summary>
        protected readonly Queue<long> m_ScheduleTime = new Queue<long>();

        /// <summary>
        /// Scratch queue of due timer ids, filled before any timer runs so timers rescheduled
        /// during this Update wait for a later one.
        /// </summary>
        protected readonly Queue<long> m_ScheduleIds = new Queue<long>();

        /// <summary>
        /// Earliest due time Update must wait for; AddTimer only lowers it, and Update raises it to
        /// the first key still in the future.
        /// </summary>
        protected long m_NextTime = long.MaxValue;

        /// <summary>
        /// Current time in the same unit and base as every scheduled time.
        /// </summary>
        protected abstract long Now { get; }

        /// <summary>
        /// Cached once in the constructor so every WaitWithCancel reuses the same delegate.
        /// </summary>
        protected Action<ETTask<bool>, long> m_CancelAction;

        protected ABattleTimerComponent()
        {
            m_CancelAction = CancelAction;
        }

        protected override void OnDisposed()
        {
            DoDisposed(false);
        }

        protected void DoDisposed(bool runTimer)
        {
            // Keys are copied and each one is looked up again, so timers removed by an earlier
            // timer's Run or Dispose are skipped and the dictionary is not enumerated while it
            // changes.
            var keys = new List<long>(m_Timers.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                if(m_Timers.TryGetValue(keys[i],out Timer timer))
                {
                    if (runTimer)
                    {
                        // With runTimer set, each pending timer is run once with true before it is
                        // disposed.
                        timer.Run(true);
                    }
                    timer.Dispose();
                }
            }

            m_Timers.Clear();
            m_TimerIds.Clear();
        }
        public void Update()
        {
            if (m_Timers.Count == 0)
            {
                return;
            }

            // Example: keys 100, 200 and 300 with timeNow 250 queue 100 and 200 and set m_NextTime
            // to 300.
            long timeNow = Now;
            if (timeNow < m_NextTime)
            {
                return;
            }

            // Due times are only queued here because removing keys while this foreach enumerates
            // the dictionary would break it.
            SortedDictionary<long, List<long>> keyValuePairs = m_TimerIds.GetDictionary();
            foreach (KeyValuePair<long, List<long>> kv in keyValuePairs)
            {
                long key = kv.Key;
                if (key > timeNow)
                {
                    m_NextTime = key;
                    break;
                }
                m_ScheduleTime.Enqueue(key);
            }

            while (m_ScheduleTime.Count > 0)
            {
                long time = m_ScheduleTime.Dequeue();
                
                // Ids are moved out before any timer runs, since Run adds new entries to
                // m_TimerIds through AddTimer.
                foreach (long timerId in m_TimerIds[time])
                {
                    m_ScheduleIds.Enqueue(timerId);
                }
                m_TimerIds.Remove(time);
            }

            while (m_ScheduleIds.Count > 0)
            {
                long timerId = m_ScheduleIds.Dequeue();
                // Ids whose timer was removed after scheduling are not in m_Timers any more and
                // are skipped.
                if (m_Timers.TryGetValue(timerId, out Timer timer))
                {
                    Run(timeNow, timer);
                }
            }
        }

        /// <summary>
        /// The reschedule or removal decision is made before timer.Run, so a callback that calls
        /// Remove on a rescheduled timer disposes it, and a removed timer is disposed only after
        /// its callback.
        /// </summary>
        protected void Run(long now, Timer timer)
        {
            bool isRemove = false;
            switch (timer.Type)
            {
                case TimerType.OnceWaitTimer:
                {
                    // 等待型WaitOnceTimer执行完毕后直接删除了，如果没到时间被其它人删除则什么都不做，因为先执行else的话InstanceId会变
                    isRemove = TryRemove(timer.InstanceId);
                    break;
                }
                case TimerType.RepeatedTimer:
                {
                    // Each run uses up one count; a timer with Count 3 runs three times, and the
                    // third run removes it.
                    timer.Count--;
                    if (timer.Count <= 0)
                    {
                        isRemove = TryRemove(timer.InstanceId);
                    }
                    else
                    {
                        AddTimer(now + timer.Time, timer);
                    }
                    break;
                }
                case TimerType.Loop:
                {
                    // Loop timers are always rescheduled Time after the current run and are only
                    // stopped through Remove or cancellation.
                    AddTimer(now + timer.Time, timer);
                    break;
                }
                default:
                {
                    isRemove = TryRemove(timer.InstanceId);
                    break;
                }
            }
            timer.Run(false);
            if (isRemove)
            {
                timer.Dispose();
            }
        }

        /// <summary>
        /// scheduleTime is absolute; reusing an instance id overwrites the entry in m_Timers and
        /// files the id under the new time as well.
        /// </summary>
        protected void AddTimer(long scheduleTime, Timer timer)
        {
            
            m_Timers[timer.InstanceId] = timer;
            m_TimerIds.Add(scheduleTime, timer.InstanceId);
            if (scheduleTime < this.m_NextTime)
            {
                m_NextTime = scheduleTime;
            }
        }

        /// <summary>
        /// Removes from m_Timers only; true means the timer was still pending, which callers use to
        /// act only once.
        /// </summary>
        protected bool TryRemove(long timerId, bool dispose = false)
        {
            if (m_Timers.TryGetValue(timerId, out Timer timer))
            {
                m_Timers.Remove(timerId);
                if(dispose)
                {
                    timer.Dispose();
                }
                return true;
            }
            return false;
        }

        public void Remove(long timerId)
        {
            TryRemove(timerId, true);
        }

        #region waitTillAsync
        /// <summary>
        /// Cancelling the token removes and disposes the timer if it has not run yet.
        /// </summary>
        private void RegisterCancel(ETCancellationToken cancellationToken, long timerId)
        {
            cancellationToken.Register(() => TryRemove(timerId, true));
        }

        /// <summary>
        /// Returns null once the timer has run to completion or has been removed.
        /// </summary>
        public Timer Get(long timerId)
        {
            if (m_Timers.TryGetValue(timerId, out Timer timer))
            {
                return timer;
            }
            return null;
        }

        /// <summary>
        /// Completes the task with false only if the timer was still pending, so a wait that
        /// already finished is not completed a second time.
        /// </summary>
        protected void CancelAction(ETTask<bool> task, long timerId)
        {
            if (TryRemove(timerId, true))
            {
                task.SetResult(false);
            }
        }

        //主动取消协程
        public ETTask<bool> WaitTillAsync(long tillMs, ETCancellationToken cancellationToken = null)
        {
            // tillMs is used directly as the due time, unlike WaitAsync, which adds it to Now.
            var tcs = ETTask.Create<bool>(true);

            Timer timer = Timer.Create(TimerType.OnceWaitTimer, tillMs, tcs, null, this.BattleField.IDGenerater.Get());
            AddTimer(tillMs, timer);
            if (cancellationToken == null)
            {
                return tcs;
            }
            return WaitWithCancel(tcs, timer.InstanceId, cancellationToken);
        }
        #endregion

        #region wait
        //主动取消协程
        public ETTask<bool> WaitAsync(long delayMs = 1, ETCancellationToken cancellationToken = null)
        {
            var tcs = ETTask.Create<bool>(true);
            // Example: Now 1000 and delayMs 1 schedule the wait at 1001.
            long timeAll = this.Now + delayMs;
            Timer timer = Timer.Create(TimerType.OnceWaitTimer, delayMs, tcs, null, this.BattleField.IDGenerater.Get());
            AddTimer(timeAll, timer);
            if (cancellationToken == null)
            {
                return tcs;
            }
            return WaitWithCancel(tcs, timer.InstanceId, cancellationToken);
        }

        /// <summary>
        /// The cancel action is registered for the duration of the await and removed in finally, so
        /// the token does not keep it after the task ends either way.
        /// </summary>
        private async ETTask<bool> WaitWithCancel(ETTask<bool> tcs, long timerId, ETCancellationToken cancellationToken)
        {
            IAction cancelAction = ActionWrapper.Create(m_CancelAction, ref tcs, ref timerId);
            cancellationToken.Register(cancelAction);
            try
            {
                return await tcs;
            }
            finally
            {
                cancellationToken.Remove(cancelAction, true);
            }
        }
        #endregion


        /// <summary>
        /// timeMs is an absolute due time; returns the timer id for Remove or Get.
        /// </summary>
        public long Untill(long timeMs, Action callback, ETCancellationToken cancellationToken = null, Action failCallBack = null)
        {
            Timer timer = Timer.Create(TimerType.Timer, timeMs, callback, failCallBack, this.BattleField.IDGenerater.Get());
            AddTimer(timeMs, timer);
            long instanceId = timer.InstanceId;

            if (cancellationToken != null)
            {
                this.RegisterCancel(cancellationToken, instanceId);
            }

            return instanceId;
        }

        /// <summary>
        /// Same as Untill but relative: Now 1000 and delayMs 500 schedule the callback at 1500.
        /// </summary>
        public long Delay(long delayMs, Action callback, ETCancellationToken cancellationToken = null, Action failCallBack = null)
        {
            long timeAll = Now + delayMs;
            Timer timer = Timer.Create(TimerType.Timer, delayMs, callback, failCallBack, this.BattleField.IDGenerater.Get());
            AddTimer(timeAll, timer);
            long instanceId = timer.InstanceId;

            if (cancellationToken != null)
            {
                this.RegisterCancel(cancellationToken, instanceId);
            }
            return instanceId;
        }

        /// <summary>
        /// The first run is due at Now + delayMs; after that Run reschedules the timer at the time
        /// of each run plus timer.Time.
        /// </summary>
        public long Repeat(long delayMs, long durationMs, int loop, Action callback, Action endCallback = null, ETCancellationToken cancellationToken = null)
        {
            long timeAll = Now + delayMs;
            Timer timer = Timer.Create(durationMs, loop, callback, endCallback, this.BattleField.IDGenerater.Get());
            AddTimer(timeAll, timer);
            long instanceId = timer.InstanceId;

            if (cancellationToken != null)
            {
                this.RegisterCancel(cancellationToken, instanceId);
            }
            return instanceId;
        }

        public long Repeat(long delayMs, long durationMs, Action callback, ETCancellationToken cancellationToken = null)
        {
            // Passes -1 as loop and no end callback.
            return this.Repeat(delayMs, durationMs, -1, callback, null, cancellationToken);
        }
    }
}
