/*
 * A fixed-step battle clock. Each UpdateFrame call advances exactly one 200 ms step while the
 * timer is running and the time scale is positive. A step increments FrameCount, accumulates
 * unscaled time, runs the inherited Update against the step-counted Now, and then notifies
 * listeners. Start applies a scale and resets the clock, Pause and Close only stop stepping, and
 * Restore resumes from where stepping stopped. Listeners of BattleFrameUpdate live in a
 * copy-on-write collection, so subscribing or unsubscribing from inside a frame callback does not
 * disturb the pass in progress.
 */
namespace ETHotfix
{
    public class BattleFrameTimerComponent : ABattleTimerComponent
    {
        /// <summary>
        /// Both events use this signature, so listeners get no arguments and read the timer's
        /// properties instead.
        /// </summary>
        public delegate void EventBattleFrameUpdate();
        /// <summary>
        /// Subscribers are kept in a collection that is created on the first add. InBattleUpdate is
        /// true only while these subscribers run.
        /// </summary>
        public event EventBattleFrameUpdate BattleFrameUpdate
        {
            add
            {
                if (m_BattleFrameUpdateListeners == null)
                    m_BattleFrameUpdateListeners = new BattleFrameUpdateListenerCollection();
                m_BattleFrameUpdateListeners.Add(value);
            }
            remove
            {
                m_BattleFrameUpdateListeners?.Remove(value);
            }
        }
        /// <summary>
        /// A plain multicast event that is raised after the collection's listeners, when
        /// InBattleUpdate is already false.
        /// </summary>
        public event EventBattleFrameUpdate FixedBattleFrameUpdate;

        public bool InBattleUpdate { get; private set; }
        private BattleFrameUpdateListenerCollection m_BattleFrameUpdateListeners = null;
        /// <summary>
        /// Seconds per step. FrameStep advances m_Now by the matching 200 milliseconds.
        /// </summary>
        public const float FIXED_DELTA_TIME = 0.2f;

        private long m_Now = 0;
        /// <summary>
        /// Gives the base timer the step-counted milliseconds in m_Now as its current time.
        /// </summary>
        protected override long Now { get { return m_Now; } }

        public bool IsRunning { get; private set; } = false;
        public float FixedUnscaledDeltaTime { get; private set; } = 0;
        public float FixedUnscaledTime { get; private set; } = 0;
        public float UpdateTime { get; private set; } = 0;
        /// <summary>
        /// Battle time in seconds. After five steps m_Now is 1000 and this returns 1.0.
        /// </summary>
        public float FixedTime => m_Now / 1000f;
        public long FixedMSTime => m_Now;
        public int FrameCount { get; set; } = 0;
        private float m_TimeScale = 0;
        public float TimeScale
        {
            get { return m_TimeScale; }
            set
            {
                // Negative scales are clamped to 0. The delta is 0.2 divided by the scale, so
                // scale 2 gives 0.1 and scale 0.5 gives 0.4; scale 0 keeps 0.2 so nothing is
                // divided by zero.
                m_TimeScale = System.Math.Max(value, 0);
                FixedUnscaledDeltaTime = TimeScale == 0 ? FIXED_DELTA_TIME : FIXED_DELTA_TIME / TimeScale;
            }
        }

        protected override void OnAwake()
        {
            Reset();
        }
        public void UpdateFrame(bool isLogic)
        {
            // A zero scale, or a paused or closed timer, makes the call do nothing.
            if (TimeScale <= 0 || !IsRunning)
                return;
            // After this assignment the comparison below always holds, so each call that passes
            // the guard advances exactly one step, whatever isLogic is.
            UpdateTime = FixedUnscaledTime;
            if (UpdateTime >= FixedUnscaledTime)
            {
                FrameStep();
            }
        }
        public void Start(float timeScale )
        {
            TimeScale = timeScale;
            IsRunning = true;
            // Reset runs after the new scale is applied, so a started battle begins at time 0 and
            // frame 0 with a delta taken from that scale.
            Reset();
        }
        public void Close()
        {
            IsRunning = false;
        }
        /// <summary>
        /// Like Close, this only clears IsRunning. Restore resumes without resetting the clock,
        /// whereas Start resets it.
        /// </summary>
        public void Pause()
        {
            IsRunning = false;
        }
        public void Restore()
        {
            IsRunning = true;
        }
        /// <summary>
        /// Counters and m_Now advance before Update and the listeners run, so everything executed
        /// during the step sees the new frame's time.
        /// </summary>
        private void FrameStep()
        {
            FrameCount++;
            FixedUnscaledTime += FixedUnscaledDeltaTime;
            m_Now += 200;
            Update();
            OnBattleFrameUpdate();
        }
        private void Reset()
        {
            m_Now = 0;
            FrameCount = 0;
            UpdateTime = 0;
            FixedUnscaledTime = 0;
            FixedUnscaledDeltaTime = TimeScale==0 ? FIXED_DELTA_TIME : FIXED_DELTA_TIME /TimeScale;
        }

        protected override void OnDisposed()
        {
            DoDisposed(true);
            IsRunning = false;
            // Going through the setter also resets FixedUnscaledDeltaTime to 0.2. Both listener
            // sets are then dropped.
            TimeScale = 0;
            m_BattleFrameUpdateListeners?.Clear();
            m_BattleFrameUpdateListeners = null;
            FixedBattleFrameUpdate = null;
        }

        protected virtual void OnBattleFrameUpdate()
        {
            InBattleUpdate = true;
            m_BattleFrameUpdateListeners?.Invoke();
            InBattleUpdate = false;
            FixedBattleFrameUpdate?.Invoke();
        }
    }

    /// <summary>
    /// Invoke marks the current storage as being read. Any Add or Remove made while it is read
    /// swaps in a copy, so the running loop keeps iterating an unchanged array.
    /// </summary>
    internal sealed class BattleFrameUpdateListenerCollection
    {
        /// <summary>
        /// Smallest array ever created. Larger capacities double from here.
        /// </summary>
        private const int InitialCapacity = 4;

        /// <summary>
        /// Null means there are no listeners; Remove and Clear set it back to null.
        /// </summary>
        private ListenerStorage m_Storage;

        public void Add(BattleFrameTimerComponent.EventBattleFrameUpdate listener)
        {
            // Null listeners are ignored, so nothing null is ever invoked.
            if (listener == null)
            {
                return;
            }

            // Duplicates are accepted, so adding the same delegate twice makes it run twice per
            // frame.
            var storage = GetWritableStorage((m_Storage?.Count ?? 0) + 1);
            storage.Items[storage.Count++] = listener;
        }

        public void Remove(BattleFrameTimerComponent.EventBattleFrameUpdate listener)
        {
            var storage = m_Storage;
            if (listener == null || storage == null)
            {
                return;
            }

            int removeIndex = -1;
            // The search runs from the end, so with duplicates only the most recently added copy
            // is removed. An unmatched listener leaves the storage untouched.
            for (int i = storage.Count - 1; i >= 0; i--)
            {
                if (object.Equals(storage.Items[i], listener))
                {
                    removeIndex = i;
                    break;
                }
            }

            if (removeIndex < 0)
            {
                return;
            }

            // Asking for the current count keeps the capacity unchanged. A copy is made only if an
            // Invoke is reading this storage.
            storage = GetWritableStorage(storage.Count);
            storage.RemoveAt(removeIndex);
            // When the last listener goes, the storage is dropped so Invoke returns immediately.
            if (storage.Count == 0)
            {
                m_Storage = null;
            }
        }

        public void Invoke()
        {
            var storage = m_Storage;
            if (storage == null)
            {
                return;
            }

            // ActiveReaders is a counter, so nested Invoke calls made by a listener keep the
            // storage protected until the outermost call returns. Count is read once per pass.
            storage.ActiveReaders++;
            int count = storage.Count;
            // A listener that throws stops the remaining listeners, but finally still releases the
            // reader mark.
            try
            {
                for (int i = 0; i < count; i++)
                {
                    storage.Items[i]();
                }
            }
            finally
            {
                storage.ActiveReaders--;
            }
        }

        public void Clear()
        {
            // An Invoke already in progress holds its own reference and finishes over the old
            // storage.
            m_Storage = null;
        }

        /// <summary>
        /// Returns storage that can hold requiredCount: a new array of at least 4 slots when there
        /// is none, a copy when readers are active, otherwise the same storage grown in place.
        /// </summary>
        private ListenerStorage GetWritableStorage(int requiredCount)
        {
            var storage = m_Storage;
            if (storage == null)
            {
                storage = new ListenerStorage(System.Math.Max(InitialCapacity, requiredCount));
                m_Storage = storage;
                return storage;
            }

            if (storage.ActiveReaders > 0)
            {
                storage = storage.Clone(requiredCount);
                m_Storage = storage;
                return storage;
            }

            storage.EnsureCapacity(requiredCount);
            return storage;
        }

        private sealed class ListenerStorage
        {
            /// <summary>
            /// Live listeners occupy indexes 0 to Count-1; the slots after them are null.
            /// </summary>
            public BattleFrameTimerComponent.EventBattleFrameUpdate[] Items;
            public int Count;
            public int ActiveReaders;

            public ListenerStorage(int capacity)
            {
                Items = new BattleFrameTimerComponent.EventBattleFrameUpdate[capacity];
            }

            /// <summary>
            /// The copy's capacity doubles from this array's length, so removals, which pass the
            /// current Count, keep the same length.
            /// </summary>
            public ListenerStorage Clone(int requiredCount)
            {
                int capacity = GetCapacity(requiredCount);
                var clone = new ListenerStorage(capacity)
                {
                    Count = Count
                };
                System.Array.Copy(Items, clone.Items, Count);
                return clone;
            }

            public void EnsureCapacity(int requiredCount)
            {
                if (requiredCount <= Items.Length)
                {
                    return;
                }

                System.Array.Resize(ref Items, GetCapacity(requiredCount));
            }

            /// <summary>
            /// Shifts later items down by one and nulls the vacated slot. With Count 3, removing
            /// index 0 moves items 1 and 2 to 0 and 1 and clears slot 2.
            /// </summary>
            public void RemoveAt(int index)
            {
                Count--;
                if (index < Count)
                {
                    System.Array.Copy(Items, index + 1, Items, index, Count - index);
                }

                Items[Count] = null;
            }

            /// <summary>
            /// Doubles the current length until requiredCount fits. A length of 4 gives 8 when 5 is
            /// required and 16 when 9 is required.
            /// </summary>
            private int GetCapacity(int requiredCount)
            {
                int capacity = Items.Length;
                while (capacity < requiredCount)
                {
                    capacity *= 2;
                }

                return capacity;
            }
        }
    }
}
