/*
 * Set and Add methods only store settings and handlers; nothing runs until Start works out the
 * current window and calls Tick. Tick loops through the closed, open and step states, firing
 * events and moving to later windows through SetWindow, and it wakes itself again through
 * TimerComponent.Delay. Stop and Dispose cancel the pending delay by its id. All times are
 * game-clock seconds from DateMgr.Game.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// Opening windows on the game clock, in seconds: the first opens at the time set, the next one
    /// interval later (Loops of them, 0: no limit), each lasting Duration (0: until the end time
    /// set, 0: for ever), never past the end time. While a window is open a step event comes every
    /// Step. Missed steps come once; a window that closed while nobody looked is passed silently.
    /// </summary>
    public class TimeScheduler : IDisposable
    {
        /// <summary>
        /// -1 means no start time was set; SetWindow then reports no window, so Start does nothing.
        /// </summary>
        private long baseTime = -1;

        /// <summary>
        /// The end limit given to SetTime; 0 or less means no limit.
        /// </summary>
        private long endTime;

        private (int count, TimeUnitType unit) duration;

        private (int count, TimeUnitType unit) interval;

        private (int count, TimeUnitType unit) step;

        private int loops;

        /// <summary>
        /// Index of the current window; StartTime and EndTime are computed for it.
        /// </summary>
        private int loop;

        /// <summary>
        /// Time of the next step event, kept later than the now it was last computed against.
        /// </summary>
        private long nextStep;

        private Action<TimeScheduler> startEvent;

        private Action<TimeScheduler> endEvent;

        private Action<TimeScheduler> stepEvent;

        /// <summary>
        /// Id of the pending TimerComponent delay, or 0 when none is pending.
        /// </summary>
        private long timerId;

        public string Name { get; private set; }

        public long StartTime { get; private set; } = -1;

        public long EndTime { get; private set; }

        public bool IsOpening { get; private set; }

        public string StartTimeDesc => DateMgr.Game.GetTimeDesc(this.StartTime, "yyyy-MM-dd HH:mm:ss");

        public string EndTimeDesc => DateMgr.Game.GetTimeDesc(this.EndTime, "yyyy-MM-dd HH:mm:ss");

        public static TimeScheduler Create(string name)
        {
            return new TimeScheduler { Name = name };
        }

        public TimeScheduler SetTime(long startTime, long endTime = 0)
        {
            this.baseTime = startTime;
            this.endTime = endTime;
            return this;
        }

        public TimeScheduler SetTime(string startTime)
        {
            return this.SetTime(DateMgr.Game.GetTime(startTime));
        }

        public TimeScheduler SetDuration(int count, TimeUnitType unit)
        {
            this.duration = (count, unit);
            return this;
        }

        public TimeScheduler SetInterval(int count, TimeUnitType unit)
        {
            this.interval = (count, unit);
            return this;
        }

        public TimeScheduler SetStep(int count, TimeUnitType unit)
        {
            this.step = (count, unit);
            return this;
        }

        public TimeScheduler SetLoops(int count)
        {
            this.loops = count;
            return this;
        }

        public TimeScheduler AddStartEvent(Action<TimeScheduler> action)
        {
            this.startEvent += action;
            return this;
        }

        public TimeScheduler AddEndEvent(Action<TimeScheduler> action)
        {
            this.endEvent += action;
            return this;
        }

        public TimeScheduler AddStepEvent(Action<TimeScheduler> action)
        {
            this.stepEvent += action;
            return this;
        }

        /// <summary>
        /// Moves time by count times the multiplier in the given unit; for example, interval (2,
        /// Hour) with times 3 gives six hours later.
        /// </summary>
        private static long Offset(long time, (int count, TimeUnitType unit) length, int times = 1)
        {
            return DateMgr.Game.GetOffsetTime(time, length.count * times, length.unit);
        }

        /// <summary>Window loop (from 0), or false when there is none.</summary>
        private bool SetWindow(int index)
        {
            this.loop = index;
            this.StartTime = Offset(this.baseTime, this.interval, index);
            // A zero duration falls back to the end limit, and a window running past that limit is
            // clipped. For example, with base 1000, a 1 hour interval, a 2 hour duration, end 5000
            // and index 1, the window starts at 4600 and its end of 11800 is clipped to 5000.
            this.EndTime = this.duration.count > 0 ? Offset(this.StartTime, this.duration) : this.endTime;
            if (this.endTime > 0 && (this.EndTime <= 0 || this.EndTime > this.endTime))
            {
                this.EndTime = this.endTime;
            }

            // Index 0 is a window whenever a base time is set. Later indexes need a positive
            // interval and, when loops is set, an index below loops. Every window must start
            // before the end limit.
            return this.baseTime >= 0 && (index == 0 || this.interval.count > 0 && (this.loops <= 0 || index < this.loops)) &&
                    (this.endTime <= 0 || this.StartTime < this.endTime);
        }

        /// <summary>
        /// runInitEvent: a window open now gets its start event (else it is only marked open).
        /// </summary>
        public void Start(bool runInitEvent)
        {
            this.Stop();
            long now = DateMgr.Game.Now;
            int index = 0;
            // The index comes from DateMgr.Game.GetPeriods for the interval. It is capped at loops
            // - 1, so Start lands on the final window rather than on none.
            if (this.interval.count > 0 && this.baseTime >= 0)
            {
                index = DateMgr.Game.GetPeriods(this.baseTime, this.interval.count, this.interval.unit);
                if (this.loops > 0)
                {
                    index = Math.Min(index, this.loops - 1);
                }
            }

            if (!this.SetWindow(index))
            {
                return;
            }

            // Without runInitEvent, a window already open is only marked open here, so Tick treats
            // it as open and skips the start event. With runInitEvent, Tick opens it and fires
            // startEvent.
            if (this.StartTime <= now && (this.EndTime <= 0 || now < this.EndTime) && !runInitEvent)
            {
                this.IsOpening = true;
                this.SetNextStep(this.StartTime, now);
            }

            this.Tick();
        }

        private void Tick()
        {
            this.timerId = 0;
            // Each pass handles one transition. It then either continues, schedules a wake-up and
            // returns, or falls to the bottom to move to the next window.
            while (true)
            {
                long now = DateMgr.Game.Now;
                if (!this.IsOpening)
                {
                    if (this.StartTime > now)
                    {
                        this.Schedule(this.StartTime);
                        return;
                    }

                    // A window whose end is already past is never opened. Control falls through to
                    // the next window with neither a start nor an end event.
                    if (this.EndTime <= 0 || now < this.EndTime)
                    {
                        this.IsOpening = true;
                        this.SetNextStep(this.StartTime, now);
                        this.startEvent?.Invoke(this);
                        continue;
                    }
                }
                else if (this.EndTime > 0 && this.EndTime <= now)
                {
                    // After the end event, control falls to the bottom and moves on to the next
                    // window.
                    this.IsOpening = false;
                    this.endEvent?.Invoke(this);
                }
                else if (this.step.count > 0 && this.nextStep <= now)
                {
                    // Missed steps collapse into one event. With step 60, nextStep 100 and now
                    // 250, SetNextStep advances to 280 and a single step event fires.
                    this.SetNextStep(this.nextStep, now);
                    this.stepEvent?.Invoke(this);
                    continue;
                }
                else
                {
                    if (this.step.count > 0 || this.EndTime > 0)
                    {
                        // Wakes at the next step if it comes before the window end, otherwise at
                        // the end. An open window with neither a step nor an end needs no timer.
                        this.Schedule(this.step.count > 0 && (this.EndTime <= 0 || this.nextStep < this.EndTime) ? this.nextStep : this.EndTime);
                    }

                    return;
                }

                // When there is no next window, SetWindow(loop - 1) restores the current one, so
                // StartTime and EndTime keep describing the last real window.
                if (!this.SetWindow(this.loop + 1))
                {
                    this.SetWindow(this.loop - 1);
                    return;
                }
            }
        }

        /// <summary>The first step after now, counted from the time.</summary>
        private void SetNextStep(long time, long now)
        {
            this.nextStep = time;
            // With a step count of 0, nextStep stays at the time given.
            while (this.step.count > 0 && this.nextStep <= now)
            {
                this.nextStep = Offset(this.nextStep, this.step);
            }
        }

        private void Schedule(long time)
        {
            // Scheduler times are seconds but the timer works in milliseconds, so the delay is
            // time * 1000 minus the clock's current millisecond, floored at 0.
            this.timerId = TimerComponent.Instance.Delay(Math.Max(0, time * 1000 - DateMgr.Game.GetMillisecond()), this.Tick);
        }

        private void Stop()
        {
            // Instance can be null, and the null-conditional call then skips the removal.
            TimerComponent.Instance?.Remove(this.timerId);
            this.timerId = 0;
            this.IsOpening = false;
        }

        /// <summary>Starts over from the time set, with the start event of a window open now.</summary>
        public void Reset()
        {
            this.Start(true);
        }

        public void Dispose()
        {
            // Handlers are cleared after stopping, so a later Start would run without any events.
            this.Stop();
            this.startEvent = null;
            this.endEvent = null;
            this.stepEvent = null;
        }
    }
}
