// Stand-in for the NPBehave library's Clock (no registry serves the library): the time source of
// behaviour trees. Update advances the time, calls each update observer once, then fires the
// timers that are due, in the order they fall due.
using System;
using System.Collections.Generic;

namespace NPBehave
{
    public class Clock
    {
        private class Timer
        {
            public double ScheduledTime;
            public float Delay;
            public float RandomVariance;
            public int Repeat;
            public Action Action;
        }

        private readonly Func<float> m_Random;
        private readonly List<Action> m_UpdateObservers = new List<Action>();
        private readonly List<Timer> m_Timers = new List<Timer>();

        public double ElapsedTime { get; private set; }

        /// <summary>
        /// random gives a number from -1 to 1 that spreads each timer by its variance; the battle
        /// passes () => 0f so that timers fire exactly on time.
        /// </summary>
        public Clock(Func<float> random)
        {
            m_Random = random;
        }

        /// <summary>
        /// Calls action after delay seconds, then again every delay while repeat allows (-1
        /// repeats forever). A timer added again for the same action replaces the old one.
        /// </summary>
        public void AddTimer(float delay, float randomVariance, int repeat, Action action)
        {
            RemoveTimer(action);
            Timer timer = new Timer { Delay = delay, RandomVariance = randomVariance, Repeat = repeat, Action = action };
            Schedule(timer);
            m_Timers.Add(timer);
        }

        public void RemoveTimer(Action action)
        {
            m_Timers.RemoveAll(t => t.Action == action);
        }

        public void AddUpdateObserver(Action action)
        {
            if (!m_UpdateObservers.Contains(action))
            {
                m_UpdateObservers.Add(action);
            }
        }

        public void RemoveUpdateObserver(Action action)
        {
            m_UpdateObservers.Remove(action);
        }

        public void Update(float deltaTime)
        {
            ElapsedTime += deltaTime;
            foreach (Action observer in m_UpdateObservers.ToArray())
            {
                if (m_UpdateObservers.Contains(observer))
                {
                    observer();
                }
            }

            while (true)
            {
                Timer due = null;
                foreach (Timer timer in m_Timers)
                {
                    if (timer.ScheduledTime <= ElapsedTime && (due == null || timer.ScheduledTime < due.ScheduledTime))
                    {
                        due = timer;
                    }
                }
                if (due == null)
                {
                    break;
                }
                if (due.Repeat == 0 || due.Repeat == 1)
                {
                    m_Timers.Remove(due);
                }
                else
                {
                    if (due.Repeat > 0)
                    {
                        due.Repeat--;
                    }
                    Schedule(due);
                }
                due.Action();
            }
        }

        private void Schedule(Timer timer)
        {
            // A zero delay still waits for the next Update, so a repeating timer cannot spin.
            double delay = Math.Max(timer.Delay + timer.RandomVariance * m_Random(), 0.0001);
            timer.ScheduledTime = ElapsedTime + delay;
        }
    }
}
