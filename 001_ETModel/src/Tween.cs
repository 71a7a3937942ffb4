using System;

namespace ETModel
{
    /// <summary>
    /// A value moved evenly from From to To over Duration seconds of its time source (the battle's
    /// frame time). Each Update after Start reports the share done (0 to 1) and the value; on
    /// reaching 1 it completes, and AsyncStart's task answers true. A cancelled token or Kill ends
    /// it early, and the task answers false. Pooled: Dispose returns it clean.
    /// </summary>
    public class Tween : Pool<Tween>
    {
        private Func<float> m_Time;
        private Func<ETCancellationToken, ETTask<bool>> m_TimeInterval;
        private AnimationType m_Type;
        private float m_From;
        private float m_To;
        private float m_Duration;
        private ETCancellationToken m_Token;
        private Action<Fix64, Fix64> m_UpdateAction;
        private ETTask<bool> m_Task;
        private bool m_Started;
        private float m_StartTime;

        public bool IsCompleted { get; private set; }

        /// <summary>
        /// The time source, in seconds.
        /// </summary>
        public Tween TweenTime(Func<float> time)
        {
            m_Time = time;
            return this;
        }

        /// <summary>
        /// The wait for the next step, kept for whoever drives the tween by itself; the battle
        /// drives its tweens through Update.
        /// </summary>
        public Tween TweenTimeInterval(Func<ETCancellationToken, ETTask<bool>> interval)
        {
            m_TimeInterval = interval;
            return this;
        }

        public Tween TweenType(AnimationType type)
        {
            m_Type = type;
            return this;
        }

        public Tween From(float from)
        {
            m_From = from;
            return this;
        }

        public Tween To(float to)
        {
            m_To = to;
            return this;
        }

        public Tween Duration(float duration)
        {
            m_Duration = duration;
            return this;
        }

        public Tween CancelToken(ETCancellationToken token)
        {
            m_Token = token;
            return this;
        }

        public Tween UpdateAction(Action<Fix64, Fix64> action)
        {
            m_UpdateAction = action;
            return this;
        }

        public Tween Start()
        {
            m_Started = true;
            m_StartTime = m_Time?.Invoke() ?? 0f;
            return this;
        }

        public ETTask<bool> AsyncStart()
        {
            m_Task = ETTask.Create<bool>(true);
            Start();
            return m_Task;
        }

        public void Update()
        {
            if (!m_Started || IsCompleted)
            {
                return;
            }
            if (m_Token != null && m_Token.IsCancel())
            {
                Finish(false);
                return;
            }
            float now = m_Time?.Invoke() ?? 0f;
            Fix64 percent = m_Duration <= 0f ? Fix64.one : Fix64.Clamp(Fix64.New((now - m_StartTime) / m_Duration), Fix64.zero, Fix64.one);
            Fix64 value = Fix64.New(m_From) + (Fix64.New(m_To) - Fix64.New(m_From)) * percent;
            m_UpdateAction?.Invoke(percent, value);
            if (percent >= Fix64.one)
            {
                Finish(true);
            }
        }

        public void Kill()
        {
            if (!IsCompleted)
            {
                Finish(false);
            }
        }

        private void Finish(bool result)
        {
            IsCompleted = true;
            ETTask<bool> task = m_Task;
            m_Task = null;
            task?.SetResult(result);
        }

        public override void Dispose()
        {
            m_Time = null;
            m_TimeInterval = null;
            m_Type = AnimationType.Linear;
            m_From = m_To = m_Duration = 0f;
            m_Token = null;
            m_UpdateAction = null;
            m_Task = null;
            m_Started = false;
            IsCompleted = false;
            base.Dispose();
        }
    }
}
