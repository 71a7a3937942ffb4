/*
 * A pooled power total is built as a modifier chain over a starting value of zero, and its integer
 * part is exposed as Power. It listens to its inner Modifiable, and on each change it notifies its
 * own listeners; when a Domain is set it also calls the static s_ChangeAction, and
 * s_ChangeUnitAction too when UnitIId is positive. RefreshPower and RefreshTimesPower add
 * modifiers that the instance records as its own, and Clear removes all modifiers and disposes
 * those recorded ones.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    public class PowerModifiableValue : Pool<PowerModifiableValue>, IModifiableValue, IModifiable, IReadOnlyValue,
        IDisposable, IValueChangeSource, IValueChangeListener
    {
        /// <summary>
        /// Static hooks shared by every instance; they run only for instances with a Domain.
        /// </summary>
        public static Action<Role> s_ChangeAction;

        public static Action<Role, long> s_ChangeUnitAction;

        public long UnitIId;
        public Role Domain;

        public long Power => (long)Value.int_value;

        private Modifiable m_Modifiable;
        private ValueChangeListenerCollection m_ValueChangeListeners;
        private List<IModifier> m_OwnedModifiers;

        public IReadOnlyValue Initial => m_Modifiable.Initial;
        public ICollection<IModifier> Modifiers => m_Modifiable.Modifiers;

        public Fix64 Value => m_Modifiable.Value;

        void IValueChangeSource.AddValueChangeListener(IValueChangeListener listener)
        {
            m_ValueChangeListeners.Add(listener);
        }

        void IValueChangeSource.RemoveValueChangeListener(IValueChangeListener listener)
        {
            m_ValueChangeListeners.Remove(listener);
        }

        public static PowerModifiableValue Create(bool isPool = true)
        {
            PowerModifiableValue create = Pool<PowerModifiableValue>.Take(isPool);
            create.m_Modifiable = Modifiable.Create(PropertyValue.Create((Fix64)0, isPool), true, isPool);
            (create.m_Modifiable as IValueChangeSource).AddValueChangeListener(create);
            return create;
        }

        public override void Dispose()
        {
            Domain = null;
            UnitIId = 0;
            m_ValueChangeListeners.Clear();
            m_Modifiable?.Dispose();
            m_Modifiable = null;

            if (m_OwnedModifiers != null)
            {
                m_OwnedModifiers.Clear();
                Pools.Release(m_OwnedModifiers);
                m_OwnedModifiers = null;
            }

            base.Dispose();
        }

        protected virtual void Chain(object sender)
        {
            m_ValueChangeListeners.Notify(this);
            if (Domain != null)
            {
                s_ChangeAction?.Invoke(Domain);
                if (UnitIId > 0)
                {
                    s_ChangeUnitAction?.Invoke(Domain, UnitIId);
                }
            }
        }

        void IValueChangeListener.OnValueChanged(object sender)
        {
            Chain(sender);
        }

        public void RefreshPower(BaseAttr attr, Fix64 value)
        {
            // The constant is wrapped in a new PropertyValue so it can be zipped with the
            // attribute.
            PropertyValue battlePower = PropertyValue.Create(value, true);
            RefreshPower(attr, battlePower);
        }

        public void RefreshPower(BaseAttr attr, PropertyValue value)
        {
            // Each contribution is the product of the value and the attribute, reduced to its
            // int_value and turned back into Fix64, so the power gains only whole numbers.
            IReadOnlyValue ownValue = value.Zip(attr, static (a, b) => (Fix64)(a * b).int_value);
            AddOwnedModifier(Modifier.IntegerPlus(ownValue));
        }

        public void RefreshTimesPower(IReadOnlyValue value, string name = null)
        {
            AddOwnedModifier(Modifier.IntegerTimes(value, name));
        }

        /// <summary>
        /// Every modifier is removed from the chain, including any added straight through
        /// Modifiers, but only those recorded by AddOwnedModifier are disposed.
        /// </summary>
        public void Clear()
        {
            Modifiers.Clear();
            if (m_OwnedModifiers != null)
            {
                foreach (IModifier modifier in m_OwnedModifiers)
                {
                    modifier.Dispose();
                }

                m_OwnedModifiers.Clear();
            }
        }

        /// <summary>
        /// The ownership list is taken from Pools on first use and returned to them in Dispose.
        /// </summary>
        private void AddOwnedModifier(IModifier modifier)
        {
            Modifiers.Add(modifier);
            if (m_OwnedModifiers == null)
            {
                m_OwnedModifiers = Pools.GetList<IModifier>();
            }

            m_OwnedModifiers.Add(modifier);
        }
    }
}
