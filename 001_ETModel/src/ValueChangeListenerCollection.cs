/*
 * Stores change listeners for a value, keeping the first in a field and the second in m_Rest. A
 * ListenerList is allocated only once a third arrives. Add, Remove and Notify mutate the struct in
 * place, so owners keep it as a field. Notify works from a snapshot: during a notification the
 * list copies its array before any add or remove. Listeners added mid-notification are therefore
 * not called in that round, and removed ones still are.
 */
using System;

namespace ETModel {
    internal struct ValueChangeListenerCollection {
        private IValueChangeListener m_First;
        /// <summary>
        /// Null, a single IValueChangeListener, or a ListenerList holding the second and later
        /// listeners in insertion order.
        /// </summary>
        private object m_Rest;

        /// <summary>
        /// m_First is filled before m_Rest and refilled from it on removal, so an empty first means
        /// the whole collection is empty.
        /// </summary>
        public bool IsEmpty => m_First == null;

        /// <summary>
        /// Null is ignored and duplicates are not checked, so a listener added twice is notified
        /// twice.
        /// </summary>
        public void Add(IValueChangeListener listener) {
            if (listener == null) {
                return;
            }

            if (m_First == null) {
                m_First = listener;
                return;
            }

            object rest = m_Rest;
            if (rest == null) {
                m_Rest = listener;
                return;
            }

            if (rest is ListenerList listeners) {
                listeners.Add(listener);
                return;
            }

            // Third listener: the stored second and the newcomer move together into a new list.
            m_Rest = new ListenerList((IValueChangeListener)rest, listener);
        }

        public void Remove(IValueChangeListener listener) {
            if (listener == null) {
                return;
            }

            // Searches the rest before the first, and from the end, so with duplicates the most
            // recently added occurrence is removed.
            object rest = m_Rest;
            if (rest is ListenerList listenerList) {
                if (listenerList.RemoveLast(listener)) {
                    Collapse(listenerList);
                    return;
                }
            } else if (rest == (object)listener) {
                m_Rest = null;
                return;
            }

            if (!ReferenceEquals(m_First, listener)) {
                return;
            }

            if (rest == null) {
                m_First = null;
                return;
            }

            // Removing the first promotes the next and keeps the order: first A with rest [B, C]
            // becomes first B with rest C after Collapse.
            if (rest is ListenerList restList) {
                m_First = restList[0];
                restList.RemoveAt(0);
                Collapse(restList);
            } else {
                m_First = (IValueChangeListener)rest;
                m_Rest = null;
            }
        }

        public void Notify(object sender) {
            IValueChangeListener first = m_First;
            object rest = m_Rest;
            if (rest is ListenerList listenerList) {
                // The locals and the snapshot are taken before any callback runs, so changes made
                // by listeners affect only later notifications.
                ListenerSnapshot snapshot = listenerList.BeginNotify();
                try {
                    first?.OnValueChanged(sender);
                    snapshot.Notify(sender);
                } finally {
                    // finally keeps the depth count balanced when a listener throws; the exception
                    // still skips the remaining listeners.
                    listenerList.EndNotify();
                }
                return;
            }

            first?.OnValueChanged(sender);
            (rest as IValueChangeListener)?.OnValueChanged(sender);
        }

        public void Clear() {
            m_First = null;
            m_Rest = null;
        }

        /// <summary>
        /// A list shrunk to one entry is replaced by that entry, restoring the two-field shape.
        /// </summary>
        private void Collapse(ListenerList listeners) {
            if (listeners.Count == 1) {
                m_Rest = listeners[0];
            }
        }

        private sealed class ListenerList {
            private IValueChangeListener[] m_Items;
            private int m_Count;
            /// <summary>
            /// Number of notifications currently running over this list; a nested Notify raises it
            /// further.
            /// </summary>
            private int m_NotifyDepth;

            public int Count => m_Count;

            public IValueChangeListener this[int index] => m_Items[index];

            public ListenerList(IValueChangeListener second, IValueChangeListener third) {
                m_Items = new IValueChangeListener[4];
                m_Items[0] = second;
                m_Items[1] = third;
                m_Count = 2;
            }

            public void Add(IValueChangeListener listener) {
                EnsureWritable(m_Count + 1);
                m_Items[m_Count++] = listener;
            }

            public bool RemoveLast(IValueChangeListener listener) {
                for (int i = m_Count - 1; i >= 0; i--) {
                    if (ReferenceEquals(m_Items[i], listener)) {
                        RemoveAt(i);
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// EnsureWritable is called even though the array does not grow, so that a running
            /// snapshot keeps its own array.
            /// </summary>
            public void RemoveAt(int index) {
                EnsureWritable(m_Count);
                m_Count--;
                if (index < m_Count) {
                    Array.Copy(m_Items, index + 1, m_Items, index, m_Count - index);
                }

                m_Items[m_Count] = null;
            }

            public ListenerSnapshot BeginNotify() {
                m_NotifyDepth++;
                return new ListenerSnapshot(m_Items, m_Count);
            }

            public void EndNotify() {
                m_NotifyDepth--;
            }

            /// <summary>
            /// Copy-on-write: the array is changed in place only when no notification is running
            /// and capacity suffices. Otherwise it is copied into a new array whose length doubles
            /// until it fits; length 4 holding 4 items needs 5, giving length 8.
            /// </summary>
            private void EnsureWritable(int requiredCount) {
                if (m_NotifyDepth == 0 && requiredCount <= m_Items.Length) {
                    return;
                }

                int newLength = m_Items.Length;
                while (newLength < requiredCount) {
                    newLength *= 2;
                }

                var copied = new IValueChangeListener[newLength];
                Array.Copy(m_Items, copied, m_Count);
                m_Items = copied;
            }
        }

        /// <summary>
        /// Array reference and count captured at BeginNotify; later copies made by EnsureWritable
        /// leave this array unchanged.
        /// </summary>
        private readonly struct ListenerSnapshot {
            private readonly IValueChangeListener[] m_Items;
            private readonly int m_Count;

            public ListenerSnapshot(IValueChangeListener[] items, int count) {
                m_Items = items;
                m_Count = count;
            }

            public void Notify(object sender) {
                for (int i = 0; i < m_Count; i++) {
                    m_Items[i].OnValueChanged(sender);
                }
            }
        }
    }
}
