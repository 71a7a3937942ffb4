/*
 * Two pooled rules test an integer code. AttrRule matches one exact value, and MultAttrRule
 * matches codes above 109999 whose thousands part equals its value and whose last three digits are
 * zero or one of its sub-rule values.
 */
using System.Collections.Generic;

namespace ETModel
{
    public class AttrRule : Pool<AttrRule>, IAttrRule
    {
        protected int m_Value;
        public int Value => m_Value;

        /// <summary>
        /// Exact equality only.
        /// </summary>
        public virtual bool IsMatchRule(int value)
        {
            return value == Value;
        }

        public override void Dispose()
        {
            m_Value = 0;
            base.Dispose();
        }

        #region pool

        public static AttrRule Create(int value, bool isPool = false)
        {
            AttrRule requireValue = Pool<AttrRule>.Take(isPool);
            requireValue.m_Value = value;
            return requireValue;
        }

        #endregion
    }

    public class MultAttrRule : Pool<MultAttrRule>, IAttrRule
    {
        protected int m_Value;
        public int Value => m_Value;

        /// <summary>
        /// With m_Value 120000 and sub-rules {5}: 120005 splits into 120000 and 5 and matches,
        /// 120007 fails, 120000 has a zero tail and matches, and 5000 is at most 109999 and fails.
        /// </summary>
        public bool IsMatchRule(int value)
        {
            if (value <= s_MaxSingle)
            {
                return false;
            }

            if (GetFrontRuleValue(value) != m_Value)
            {
                return false;
            }

            int behind = GetBehindRuleValue(value);
            return behind == 0 || m_SubRules.ContainsKey(behind);
        }

        private int GetFrontRuleValue(int value)
        {
            return value / 1000 * 1000;
        }

        private int GetBehindRuleValue(int value)
        {
            return value % 1000;
        }

        #region pool

        private Dictionary<int, byte> m_SubRules = new Dictionary<int, byte>();

        private static int s_MaxSingle = 109999;

        public static MultAttrRule Create(int value, List<IAttrRule> rules)
        {
            MultAttrRule rule = Pool<MultAttrRule>.Take(true);
            // Sub-rules left from an earlier use of the pooled instance are cleared before the new
            // ones are added.
            rule.m_SubRules.Clear();
            rule.m_Value = value;
            // Dictionary.Add throws ArgumentException if two sub-rules share a Value; since only
            // the last three digits are compared, a sub-rule value of 1000 or more can never
            // match.
            rules.ForEach(v => { rule.m_SubRules.Add(v.Value, 1); });
            return rule;
        }

        #endregion
    }
}
