/*
 * Create takes a pooled or fresh instance, stores its initial value and subscribes to it when it
 * reports changes. ModifierList does the same for each modifier it holds. OnValueChanged then
 * passes every such change on to this instance's own listeners. Value is never cached: each read
 * walks the chain again, so it always reflects the current state. Dispose unsubscribes from
 * everything before the instance goes back to its base.
 */
using System.Collections;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Initial value passed through the enabled modifiers in the order they were added, computed on
    /// each read. A change of the initial value, of a modifier, or of the modifier list is told to
    /// the listeners. With ownsInitial, Dispose disposes the initial value too; the modifiers are
    /// only let go, since others may own them.
    /// </summary>
    public class Modifiable : Pool<Modifiable>, IModifiable, IValueChangeSource, IValueChangeListener
    {
        /// <summary>
        /// The start of the chain; it is null after Dispose until Create sets it again.
        /// </summary>
        private IReadOnlyValue m_Initial;
        private bool m_OwnsInitial;
        private readonly ModifierList m_Modifiers;
        private ValueChangeListenerCollection m_ValueChangeListeners;

        /// <summary>
        /// The list is built once per instance and kept across pool reuse; Dispose empties it with
        /// Release rather than replacing it.
        /// </summary>
        public Modifiable()
        {
            this.m_Modifiers = new ModifierList(this);
        }

        /// <summary>
        /// Only an initial that is a change source is subscribed to, so a plain value never
        /// triggers a notification.
        /// </summary>
        public static Modifiable Create(IReadOnlyValue initial, bool ownsInitial, bool isPool)
        {
            Modifiable modifiable = Take(isPool);
            modifiable.m_Initial = initial;
            modifiable.m_OwnsInitial = ownsInitial;
            (initial as IValueChangeSource)?.AddValueChangeListener(modifiable);
            return modifiable;
        }

        public IReadOnlyValue Initial => this.m_Initial;

        public ICollection<IModifier> Modifiers => this.m_Modifiers;

        public Fix64 Value
        {
            get
            {
                Fix64 value = this.m_Initial.Value;
                // Order matters: if the first modifier adds 5 and the second doubles, an initial
                // 10 reads 30, and swapping them reads 20; a disabled modifier is skipped but
                // keeps its place.
                foreach (IModifier modifier in this.m_Modifiers.Items)
                {
                    if (modifier.Enabled)
                    {
                        value = modifier.Modify(value);
                    }
                }

                return value;
            }
        }

        void IValueChangeSource.AddValueChangeListener(IValueChangeListener listener)
        {
            this.m_ValueChangeListeners.Add(listener);
        }

        void IValueChangeSource.RemoveValueChangeListener(IValueChangeListener listener)
        {
            this.m_ValueChangeListeners.Remove(listener);
        }

        void IValueChangeListener.OnValueChanged(object sender)
        {
            // The change is passed on with this Modifiable as sender, not the initial or modifier
            // that raised it.
            this.m_ValueChangeListeners.Notify(this);
        }

        public override void Dispose()
        {
            (this.m_Initial as IValueChangeSource)?.RemoveValueChangeListener(this);
            // Unsubscribing comes first, so a late change from the initial cannot reach a disposed
            // instance.
            if (this.m_OwnsInitial)
            {
                (this.m_Initial as System.IDisposable)?.Dispose();
            }

            this.m_Initial = null;
            this.m_ValueChangeListeners.Clear();
            // Release unsubscribes from the modifiers without notifying, since the listeners were
            // cleared just before.
            this.m_Modifiers.Release();
            base.Dispose();
        }

        /// <summary>
        /// The chain; it listens to each modifier that tells of its changes.
        /// </summary>
        private sealed class ModifierList : ICollection<IModifier>
        {
            private readonly Modifiable m_Owner;
            public readonly List<IModifier> Items = new List<IModifier>();

            public ModifierList(Modifiable owner)
            {
                this.m_Owner = owner;
            }

            public int Count => this.Items.Count;

            public bool IsReadOnly => false;

            public void Add(IModifier item)
            {
                // A modifier added twice sits twice in Items and is applied twice per read.
                this.Items.Add(item);
                (item as IValueChangeSource)?.AddValueChangeListener(this.m_Owner);
                this.m_Owner.m_ValueChangeListeners.Notify(this.m_Owner);
            }

            public bool Remove(IModifier item)
            {
                // List.Remove drops only the first occurrence; when the item is absent nothing is
                // unsubscribed or notified.
                if (!this.Items.Remove(item))
                {
                    return false;
                }

                (item as IValueChangeSource)?.RemoveValueChangeListener(this.m_Owner);
                this.m_Owner.m_ValueChangeListeners.Notify(this.m_Owner);
                return true;
            }

            public void Clear()
            {
                this.Release();
                // Listeners hear of a Clear once, not once per modifier removed.
                this.m_Owner.m_ValueChangeListeners.Notify(this.m_Owner);
            }

            public void Release()
            {
                foreach (IModifier item in this.Items)
                {
                    (item as IValueChangeSource)?.RemoveValueChangeListener(this.m_Owner);
                }

                this.Items.Clear();
            }

            public bool Contains(IModifier item) => this.Items.Contains(item);

            public void CopyTo(IModifier[] array, int arrayIndex) => this.Items.CopyTo(array, arrayIndex);

            public IEnumerator<IModifier> GetEnumerator() => this.Items.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
        }
    }
}
