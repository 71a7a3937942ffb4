/*
 * Two pooled ability containers hold fixed-point values: MultAbility keeps a map from integer type
 * keys to values, and ValueAbility keeps one value. Each is built through its static Create, which
 * takes an instance from the pool, sets the tag and the first value, then calls EndAbility to mark
 * it active. MultAbility reads through GetAbilityValue return zero until that activation and again
 * after OnDispose clears the flag. The arithmetic helpers change stored values in place, and
 * GetTotleValue sums the entries whose keys equal the Value of the given rules.
 */
using System.Collections.Generic;

namespace ETModel
{
    public class MultAbility : Pool<MultAbility>, IAbility
    {
        protected bool m_IsActive;
        public bool IsActive => m_IsActive;
        /// <summary>
        /// Stays MinMuit until Create overwrites it with the caller's tag.
        /// </summary>
        private AbilityTag m_Tag = AbilityTag.MinMuit;
        public AbilityTag AbilityTag => m_Tag;
        public void OnDispose()
        {
            m_IsActive = false;
            // Create only sets one key and does not clear the map, so emptying it here keeps an
            // instance that is taken again from keeping old keys.
            m_Values.Clear();
            Dispose();
        }

        private Dictionary<int, Fix64> m_Values = new Dictionary<int, Fix64>();

        public void EndAbility()
        {
            m_IsActive = true;
        }

        public Fix64 GetAbilityValue(int type)
        {
            // An inactive ability reads as zero even when values are stored.
            if (!m_IsActive) return Fix64.zero;
            if (m_Values.TryGetValue(type, out Fix64 value))
            {
                return value;
            }

            return Fix64.zero;
        }

        public void SetValue(int type, Fix64 value)
        {
            if (m_Values.ContainsKey(type))
            {
                m_Values[type] = value;
            }
            else
            {
                m_Values.Add(type, value);
            }
        }

        /// <summary>
        /// A missing key starts from the added value, as if its old value were zero.
        /// </summary>
        public void AddValue(int type, Fix64 value)
        {
            if (m_Values.ContainsKey(type))
            {
                m_Values[type] += value;
            }
            else
            {
                m_Values.Add(type, value);
            }
        }

        public void SubValue(int type, Fix64 value)
        {
            if (m_Values.ContainsKey(type))
            {
                m_Values[type] -= value;
            }
            else
            {
                // A missing key is stored as the negated value, e.g. SubValue(3, 2) on an empty
                // map stores -2 under key 3.
                m_Values.Add(type, Fix64.zero - value);
            }
        }

        /// <summary>
        /// A missing key stays absent, so GetAbilityValue keeps returning zero for it.
        /// </summary>
        public void TimesValue(int type, Fix64 value)
        {
            if (m_Values.ContainsKey(type))
            {
                m_Values[type] *= value;
            }
        }

        public void DivideValue(int type, Fix64 value)
        {
            if (m_Values.ContainsKey(type))
            {
                m_Values[type] /= value;
            }
        }


        /// <summary>
        /// Does not check the active flag; e.g. rules with Value 1 and 5 over entries {1: 2, 3: 4}
        /// give 2, because only key 1 matches a rule.
        /// </summary>
        public Fix64 GetTotleValue(List<IAttrRule> rules)
        {
            Fix64 adds = Fix64.zero;
            foreach (IAttrRule rule in rules)
            {
                if (m_Values.TryGetValue(rule.Value, out Fix64 value))
                {
                    adds += value;
                }
            }

            return adds;
        }

        #region create

        public static MultAbility Create(AbilityTag tag, int key, Fix64 value)
        {
            MultAbility ability = Pool<MultAbility>.Take(true);
            ability.m_Tag = tag;
            // The indexer sets the key whether or not the pooled map already holds it, so this
            // cannot throw on a duplicate key.
            ability.m_Values[key] = value;
            ability.EndAbility();
            return ability;
        }

        #endregion
    }

    public class ValueAbility : Pool<ValueAbility>, IAbility
    {
        protected bool m_IsActive;
        private AbilityTag m_Tag = AbilityTag.MinMuit;
        public bool IsActive => m_IsActive;
        protected Fix64 m_Value;
        public Fix64 Value => m_Value;
        public AbilityTag AbilityTag => m_Tag;

        /// <summary>
        /// Only the flag is reset here; m_Value is left as is and overwritten by the next Create.
        /// </summary>
        public void OnDispose()
        {
            m_IsActive = false;
            Dispose();
        }

        public virtual void EndAbility()
        {
            m_IsActive = true;
        }


        #region create

        public static ValueAbility Create(AbilityTag tag, Fix64 value)
        {
            ValueAbility ability = Pool<ValueAbility>.Take(true);
            ability.m_Tag = tag;
            ability.m_Value = value;
            ability.EndAbility();
            return ability;
        }

        #endregion

        public void SetValue(Fix64 value)
        {
            m_Value = value;
        }

        public void AddValue(Fix64 value)
        {
            m_Value += value;
        }

        public void SubValue(Fix64 value)
        {
            m_Value -= value;
        }

        public void TimesValue(Fix64 value)
        {
            m_Value *= value;
        }

        public void DivideValue(Fix64 value)
        {
            m_Value /= value;
        }
    }
}
