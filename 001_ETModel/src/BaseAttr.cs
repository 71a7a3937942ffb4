/*
 * A named attribute whose value is an initial PropertyValue run through a chain of modifiers held
 * by an inner Modifiable; the attribute listens to that Modifiable and passes each change notice
 * on to its own listeners with itself as the source. Four helper modifiables, RatioValue,
 * PlusTimes, PlusTimes2 and ExtValue, are created on first use with neutral starting values and
 * are placed in the chain by InitializeModifiers. The Refresh methods attach outside
 * PropertyValues to those helpers and record each source IID, so one source is attached at most
 * once. Create must run before any read, since the inner Modifiable and the chain exist only after
 * it.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    public class BaseAttr : Pool<BaseAttr>, IModifiableValue, IModifiable, IReadOnlyValue, IDisposable, IValueChangeSource,
        IValueChangeListener
    {
        private string m_Name;

        private Modifiable m_Modifiable;
        private ValueChangeListenerCollection m_ValueChangeListeners;

        //扩展次数
        private IModifiable m_RatioValue;

        //(额外小数) +
        private IModifiable m_PlusTimes;

        //(额外整数) *
        private IModifiable m_PlusTimes2;

        //额外值
        private IModifiable m_ExtValue;

        /// <summary>
        /// Built on first access with 1, a neutral starting factor.
        /// </summary>
        public IModifiable RatioValue
        {
            get
            {
                if (m_RatioValue == null)
                {
                    m_RatioValue = Modifiable.Create(PropertyValue.Create((Fix64)1f, true), true, true);
                }

                return m_RatioValue;
            }
        }

        public IModifiable PlusTimes
        {
            get
            {
                if (m_PlusTimes == null)
                {
                    m_PlusTimes = Modifiable.Create(PropertyValue.Create((Fix64)1f, true), true, true);
                }

                return m_PlusTimes;
            }
        }

        public IModifiable PlusTimes2
        {
            get
            {
                if (m_PlusTimes2 == null)
                {
                    m_PlusTimes2 = Modifiable.Create(PropertyValue.Create((Fix64)1, true), true, true);
                }

                return m_PlusTimes2;
            }
        }

        /// <summary>
        /// Built on first access with 0, a neutral starting addend, unless InitializeModifiers has
        /// already set it for AtkSpeed.
        /// </summary>
        public IModifiable ExtValue
        {
            get
            {
                if (m_ExtValue == null)
                {
                    m_ExtValue = Modifiable.Create(PropertyValue.Create((Fix64)0, true), true, true);
                }

                return m_ExtValue;
            }
        }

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

        public static BaseAttr Create(string name, Fix64 initialValue, bool isInt)
        {
            BaseAttr attr = Pool<BaseAttr>.Take(true);
            attr.m_Name = name;
            // The source map is cleared first so that IIDs recorded by an earlier use of a pooled
            // instance do not block new sources.
            attr.m_AttrSources.Clear();
            attr.m_Modifiable = Modifiable.Create(PropertyValue.Create(initialValue, true), true, true);
            attr.InitializeModifiers(isInt);
            (attr.m_Modifiable as IValueChangeSource).AddValueChangeListener(attr);
            return attr;
        }

        public static BaseAttr Create(string name, PropertyValue initialValue, bool isInt)
        {
            BaseAttr attr = Pool<BaseAttr>.Take(true);
            attr.m_Name = name;
            attr.m_AttrSources.Clear();
            attr.m_Modifiable = Modifiable.Create(initialValue, false, true);
            attr.InitializeModifiers(isInt);
            (attr.m_Modifiable as IValueChangeSource).AddValueChangeListener(attr);
            return attr;
        }

        /// <summary>
        /// The sender is not passed on; listeners always receive this attribute.
        /// </summary>
        protected void Chain(object sender)
        {
            m_ValueChangeListeners.Notify(this);
        }

        void IValueChangeListener.OnValueChanged(object sender)
        {
            Chain(sender);
        }

        /// <summary>
        /// Each helper is disposed and set to null so the getters would build fresh ones on a later
        /// use.
        /// </summary>
        public override void Dispose()
        {
            m_Modifiable?.Dispose();
            m_Modifiable = null;

            m_RatioValue?.Dispose();
            m_RatioValue = null;

            m_PlusTimes?.Dispose();
            m_PlusTimes = null;

            m_PlusTimes2?.Dispose();
            m_PlusTimes2 = null;

            m_ExtValue?.Dispose();
            m_ExtValue = null;

            m_ValueChangeListeners.Clear();
            base.Dispose();
        }

        /// <summary>
        /// AtkSpeed is divided by PlusTimes, PlusTimes2 and ExtValue; other attributes get ExtValue
        /// added, and integer ones are also multiplied by PlusTimes before it and by PlusTimes2 and
        /// RatioValue after it.
        /// </summary>
        private void InitializeModifiers(bool isInt)
        {
            if (m_Name == "AtkSpeed")
            {
                Modifiers.Add(Modifier.Divide(PlusTimes));
                Modifiers.Add(Modifier.Divide(PlusTimes2));
                // ExtValue is set to 1 here, before its getter runs, so as a divisor it starts at
                // 1 and not at the getter's default of 0.
                m_ExtValue = Modifiable.Create(PropertyValue.Create((Fix64)1f, true), true, true);
                Modifiers.Add(Modifier.Divide(ExtValue));
            }
            else
            {
                if (isInt)
                {
                    Modifiers.Add(Modifier.Times(PlusTimes));
                }

                Modifiers.Add(Modifier.Plus(ExtValue));
                if (isInt)
                {
                    Modifiers.Add(Modifier.Times(PlusTimes2));
                    Modifiers.Add(Modifier.Times(RatioValue));
                }
            }
        }

        /// <summary>
        /// IIDs of the PropertyValues already attached to a helper; the byte is only a marker.
        /// </summary>
        private Dictionary<long, byte> m_AttrSources = new Dictionary<long, byte>();

        /// <summary>
        /// Plus values go to ExtValue; other values go to PlusTimes, except that for AtkSpeed a
        /// value of zero or below goes to ExtValue and only a positive one to PlusTimes.
        /// </summary>
        public void RefreshExtValue(PropertyValue attrValue, bool isPlusValue)
        {
            // A source already recorded under this IID is ignored, so repeated refreshes do not
            // stack it.
            if (m_AttrSources.ContainsKey(attrValue.IID))
                return;

            if (isPlusValue)
            {
                ExtValue.Modifiers.Add(Modifier.Plus(attrValue));
            }
            else
            {
                if (m_Name == "AtkSpeed")
                {
                    if (attrValue.Value > 0)
                    {
                        PlusTimes.Modifiers.Add(Modifier.Plus(attrValue));
                    }
                    else
                    {
                        ExtValue.Modifiers.Add(Modifier.Plus(attrValue));
                    }
                }
                else
                {
                    PlusTimes.Modifiers.Add(Modifier.Plus(attrValue));
                }
            }

            m_AttrSources[attrValue.IID] = 1;
        }

        public void RefreshPlusValue(PropertyValue attrValue)
        {
            if (m_AttrSources.ContainsKey(attrValue.IID))
                return;
            // AttrGroup.Clear calls SetDefault on its values, so giving this factor a default of
            // one keeps a cleared group from changing the PlusTimes2 product.
            attrValue.SetDefault(Fix64.one);
            PlusTimes2.Modifiers.Add(Modifier.Times(attrValue));

            m_AttrSources[attrValue.IID] = 1;
        }

        public void RefreshRatioValue(PropertyValue attrValue)
        {
            if (m_AttrSources.ContainsKey(attrValue.IID))
                return;
            RatioValue.Modifiers.Add(Modifier.Plus(attrValue));
            m_AttrSources[attrValue.IID] = 1;
        }
    }
}
