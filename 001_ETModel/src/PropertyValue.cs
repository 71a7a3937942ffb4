/*
 * Provides a pooled, settable Fix64 that notifies listeners on each write, and a derived value
 * that reads and writes through caller-supplied delegates. PropertyValue keeps a current and a
 * default value; Dispose zeroes both and drops listeners before handing the object back to its
 * pool. DerivedValue forwards Value to its getter and setter. It subscribes to its source only
 * while it has listeners of its own, so the source's notifications flow through it to them.
 */
using System;

namespace ETModel {
    public class PropertyValue : Pool<PropertyValue>, IValue, IReadOnlyValue, IDisposable, IValueChangeSource {
        /// <summary>
        /// Set by the field initializer at construction, not by Take, so it stays the same when the
        /// same object is handed out again.
        /// </summary>
        public readonly long IID = IdGenerater.GenerateId();

        protected Fix64 m_DefaultValue;

        protected Fix64 m_Value;
        private ValueChangeListenerCollection m_ValueChangeListeners;

        public virtual Fix64 Value {
            get => m_Value;
            // Notifies on every assignment, even when the new value equals the old one.
            set {
                m_Value = value;
                m_ValueChangeListeners.Notify(this);
            }
        }

        /// <summary>
        /// Restores the stored default through the Value setter, so listeners are notified.
        /// </summary>
        public void SetDefault() {
            Value = m_DefaultValue;
        }

        /// <summary>
        /// Only records the default; the current value and listeners are untouched.
        /// </summary>
        public void SetDefault(Fix64 defaultValue) {
            m_DefaultValue = defaultValue;
        }

        public static PropertyValue Create(Fix64 value, bool isPool = true) {
            PropertyValue result = Take(isPool);
            // Dispose resets the default to zero, so a nonzero default here means the taken
            // instance still carries state. This is only logged, and creation continues.
            if (result.m_DefaultValue != Fix64.zero) {
                Log.Error($"错误值： {value}  {result.m_DefaultValue}");
            }

            result.Value = value;
            return result;
        }

        void IValueChangeSource.AddValueChangeListener(IValueChangeListener listener) {
            m_ValueChangeListeners.Add(listener);
        }

        void IValueChangeSource.RemoveValueChangeListener(IValueChangeListener listener) {
            m_ValueChangeListeners.Remove(listener);
        }

        protected virtual void OnChange() {
            m_ValueChangeListeners.Notify(this);
        }

        public override void Dispose() {
            m_DefaultValue = Fix64.zero;
            m_Value = Fix64.zero;
            m_ValueChangeListeners.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Shared instance created outside the pool with value 0.
        /// </summary>
        public static PropertyValue Defult = Create((Fix64)0, false);
    }

    public static class PropertyValueExtension {
        /// <summary>
        /// Lazily subscribes to its source: the first listener added triggers SubscribeSource, and
        /// removing the last one triggers UnsubscribeSource.
        /// </summary>
        internal class DerivedValue : Pool<DerivedValue>, IValue, IReadOnlyValue, IDisposable, IValueChangeSource, IValueChangeListener {
            private Func<Fix64> m_Getter;
            private Action<Fix64> m_Setter;
            private ValueChangeListenerCollection m_ValueChangeListeners;
            private IValue m_Source;

            /// <summary>
            /// The out callOnChange lets the creator raise this value's notification by hand, for
            /// changes that no bound source reports.
            /// </summary>
            public static DerivedValue Create(Func<Fix64> getter, Action<Fix64> setter, out Action callOnChange) {
                DerivedValue result = Create(getter, setter);
                callOnChange = result.OnChange;
                return result;
            }

            internal static DerivedValue Create(Func<Fix64> getter, Action<Fix64> setter) {
                DerivedValue result = Take();
                result.m_Getter = getter;
                result.m_Setter = setter;
                return result;
            }

            public Fix64 Value {
                get => m_Getter.Invoke();
                set => m_Setter.Invoke(value);
            }

            private bool HasListeners => !m_ValueChangeListeners.IsEmpty;

            void IValueChangeSource.AddValueChangeListener(IValueChangeListener listener) {
                bool hadListeners = HasListeners;
                m_ValueChangeListeners.Add(listener);
                // Subscribes only on the change from no listeners to some, so the source holds at
                // most one registration from this value.
                if (!hadListeners && HasListeners) {
                    SubscribeSource();
                }
            }

            void IValueChangeSource.RemoveValueChangeListener(IValueChangeListener listener) {
                m_ValueChangeListeners.Remove(listener);
                // Runs whenever the collection ends up empty, even after removing a listener that
                // was never present. For sources built on ValueChangeListenerCollection, the extra
                // unsubscribe is ignored.
                if (!HasListeners) {
                    UnsubscribeSource();
                }
            }

            /// <summary>
            /// Listeners added before the source was bound found nothing to register with, so
            /// subscribing happens here.
            /// </summary>
            internal void BindSource(IValue source) {
                m_Source = source;
                if (HasListeners) {
                    SubscribeSource();
                }
            }

            protected void OnChange() {
                m_ValueChangeListeners.Notify(this);
            }

            void IValueChangeListener.OnValueChanged(object sender) {
                OnChange();
            }

            private void SubscribeSource() {
                if (m_Source is IValueChangeSource source) {
                    source.AddValueChangeListener(this);
                }
            }

            private void UnsubscribeSource() {
                if (m_Source is IValueChangeSource source) {
                    source.RemoveValueChangeListener(this);
                }
            }

            /// <summary>
            /// Unsubscribes before clearing m_Source so the source stops referencing this pooled
            /// object.
            /// </summary>
            public override void Dispose() {
                UnsubscribeSource();
                m_Source = null;
                m_Getter = null;
                m_Setter = null;
                m_ValueChangeListeners.Clear();
                base.Dispose();
            }
        }

        public static IValue Create(Func<Fix64> getter, Action<Fix64> setter, out Action callOnChange) {
            return DerivedValue.Create(getter, setter, out callOnChange);
        }
    }
}
