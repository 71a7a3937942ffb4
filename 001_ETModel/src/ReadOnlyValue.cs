/*
 * Provides a pooled Fix64 that cannot be set from outside, plus a derived read-only value computed
 * on demand from a delegate. ReadOnlyValue keeps a fixed number and lets listeners register, but
 * notifies them only through its protected OnChange. DerivedReadOnlyValue evaluates its getter on
 * every read. While it has listeners, it also listens to up to two source values and re-raises
 * their changes with itself as sender. Dispose on either type clears state and listeners before
 * returning the object to the pool.
 */
using System;

namespace ETModel {
    public class ReadOnlyValue : Pool<ReadOnlyValue>, IReadOnlyValue, IDisposable, IValueChangeSource {
        private Fix64 m_Value;
        private ValueChangeListenerCollection m_ValueChangeListeners;

        public Fix64 Value => m_Value;

        /// <summary>
        /// Takes an instance from the pool and sets the field directly, raising no notification.
        /// </summary>
        public static ReadOnlyValue Create(Fix64 value) {
            ReadOnlyValue result = Take();
            result.m_Value = value;
            return result;
        }

        public static ReadOnlyValue Create(Fix64 value, Action callOnChange) {
            ReadOnlyValue result = Take();
            result.m_Value = value;
            callOnChange = result.OnChange;
            return result;
        }

        void IValueChangeSource.AddValueChangeListener(IValueChangeListener listener) {
            m_ValueChangeListeners.Add(listener);
        }

        void IValueChangeSource.RemoveValueChangeListener(IValueChangeListener listener) {
            m_ValueChangeListeners.Remove(listener);
        }

        /// <summary>
        /// The only path that notifies a ReadOnlyValue's listeners; after creation its value
        /// changes only through Dispose.
        /// </summary>
        protected void OnChange() {
            m_ValueChangeListeners.Notify(this);
        }

        public override string ToString() {
            return Value.ToString();
        }

        /// <summary>
        /// Zeroes the value and drops listeners so the next Take starts clean.
        /// </summary>
        public override void Dispose() {
            m_Value = Fix64.zero;
            m_ValueChangeListeners.Clear();
            base.Dispose();
        }
    }

    public static class ReadOnlyValueExtension {
        /// <summary>
        /// Holds no value of its own: each read of Value calls the getter, so the result reflects
        /// its sources at the moment of reading.
        /// </summary>
        internal class DerivedReadOnlyValue : Pool<DerivedReadOnlyValue>, IReadOnlyValue, IDisposable, IValueChangeSource, IValueChangeListener {
            private Func<Fix64> m_ValueGetter;
            private ValueChangeListenerCollection m_ValueChangeListeners;
            private IReadOnlyValue m_FirstSource;
            private IReadOnlyValue m_SecondSource;

            public static DerivedReadOnlyValue Create(Func<Fix64> valueGetter, out Action callOnChange) {
                DerivedReadOnlyValue result = Create(valueGetter);
                callOnChange = result.OnChange;
                return result;
            }

            internal static DerivedReadOnlyValue Create(Func<Fix64> valueGetter) {
                DerivedReadOnlyValue result = Take();
                result.m_ValueGetter = valueGetter;
                return result;
            }

            public Fix64 Value => m_ValueGetter.Invoke();

            private bool HasListeners => !m_ValueChangeListeners.IsEmpty;

            /// <summary>
            /// Example: a Zip of a and b gains its first listener and subscribes to both a and b. A
            /// later change to a arrives at OnValueChanged, which notifies that listener with this
            /// object as sender.
            /// </summary>
            void IValueChangeSource.AddValueChangeListener(IValueChangeListener listener) {
                bool hadListeners = HasListeners;
                m_ValueChangeListeners.Add(listener);
                if (!hadListeners && HasListeners) {
                    SubscribeSources();
                }
            }

            void IValueChangeSource.RemoveValueChangeListener(IValueChangeListener listener) {
                m_ValueChangeListeners.Remove(listener);
                // When the last listener leaves, it detaches from both sources so they stop
                // referencing this object.
                if (!HasListeners) {
                    UnsubscribeSources();
                }
            }

            /// <summary>
            /// The second source is optional; a null or non-notifying source fails the type test in
            /// SubscribeSource and is skipped.
            /// </summary>
            internal void BindSources(IReadOnlyValue first, IReadOnlyValue second = null) {
                m_FirstSource = first;
                m_SecondSource = second;
                // Covers listeners that arrived before the sources were bound.
                if (HasListeners) {
                    SubscribeSources();
                }
            }

            protected virtual void OnChange() {
                m_ValueChangeListeners.Notify(this);
            }

            void IValueChangeListener.OnValueChanged(object sender) {
                OnChange();
            }

            private void SubscribeSources() {
                SubscribeSource(m_FirstSource);
                SubscribeSource(m_SecondSource);
            }

            private void UnsubscribeSources() {
                UnsubscribeSource(m_FirstSource);
                UnsubscribeSource(m_SecondSource);
            }

            private void SubscribeSource(IReadOnlyValue source) {
                if (source is IValueChangeSource changeSource) {
                    changeSource.AddValueChangeListener(this);
                }
            }

            private void UnsubscribeSource(IReadOnlyValue source) {
                if (source is IValueChangeSource changeSource) {
                    changeSource.RemoveValueChangeListener(this);
                }
            }

            /// <summary>
            /// Unsubscribes before nulling the sources; in the reverse order this object would stay
            /// registered on them after returning to the pool.
            /// </summary>
            public override void Dispose() {
                UnsubscribeSources();
                m_FirstSource = null;
                m_SecondSource = null;
                m_ValueChangeListeners.Clear();
                m_ValueGetter = null;
                base.Dispose();
            }
        }

        public static IReadOnlyValue Create(Func<Fix64> valueGetter, out Action callOnChange) {
            return DerivedReadOnlyValue.Create(valueGetter, out callOnChange);
        }

        /// <summary>
        /// With no sources bound the result never listens to anything; Select and Zip in
        /// ValueExtensions bind them.
        /// </summary>
        public static IReadOnlyValue Create(Func<Fix64> f) {
            return DerivedReadOnlyValue.Create(f);
        }
    }
}
