/*
 * Singleton map of theme handlers, plus the abstract handler base. The base reads its timing from
 * a TimeScheduler and leaves opening checks, start, loading and reset to subclasses.
 */
using System.Collections.Generic;

namespace ETModel
{
    public class AreaThemeComponent : SingleComponent<AreaThemeComponent>
    {
        public Dictionary<int, IAreaThemeHandler> Handlers = new Dictionary<int, IAreaThemeHandler>();
    }

    public abstract class IAreaThemeHandler
    {
        public int ID { get; protected set; }
        public string Name { get; protected set; }
        public string Index { get; protected set; }
        public int ThemeId { get; protected set; }

        public TimeScheduler Scheduler;

        /// <summary>
        /// A negative scheduler start reads as 0, so -1 gives 0; EndTime passes through unchanged.
        /// </summary>
        public long StartTime => Scheduler.StartTime >= 0 ? Scheduler.StartTime : 0;
        public long EndTime => Scheduler.EndTime;

        /// <summary>
        /// Scheduler must be set first; it is disposed before the OnDispose hook runs.
        /// </summary>
        public void Dispose()
        {
            Scheduler.Dispose();
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }

        public abstract bool IsOpening();
        public abstract void Start(bool runInitEvent);
        public abstract ETTask LoadAsync();
        public abstract void Reset();
    }
}
