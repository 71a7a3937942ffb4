/*
 * Holds one region-survey clue row: CondType, CondValue, NeedCount and BonusPercent read as
 * integers, and TextKey read as a string. Each getter calls Initialize before returning its field,
 * so whichever property is read first fills all five fields, and later reads use the cached
 * values. The class only stores these columns and does not evaluate the condition they describe.
 */
using ETModel;

namespace ETHotfix
{
    public class ThemeRegionSurveyClueConfig : IConfig
    {
        #region Base
        /// <summary>
        /// CondType and CondValue are stored as separate integers, and nothing here interprets or
        /// checks one against the other.
        /// </summary>
        protected int m_CondType;
        public int CondType
        {
            get
            {
                Initialize();
                return m_CondType;
            }

            protected set
            {
                m_CondType = value;
            }
        }
        protected int m_CondValue;
        public int CondValue
        {
            get
            {
                Initialize();
                return m_CondValue;
            }

            protected set
            {
                m_CondValue = value;
            }
        }
        /// <summary>
        /// NeedCount is kept as read, with no check for zero or negative values.
        /// </summary>
        protected int m_NeedCount;
        public int NeedCount
        {
            get
            {
                Initialize();
                return m_NeedCount;
            }

            protected set
            {
                m_NeedCount = value;
            }
        }
        protected string m_TextKey;
        public string TextKey
        {
            get
            {
                Initialize();
                return m_TextKey;
            }

            protected set
            {
                m_TextKey = value;
            }
        }
        /// <summary>
        /// The raw integer from the table is returned unchanged, and any percentage arithmetic
        /// happens in the caller.
        /// </summary>
        protected int m_BonusPercent;
        public int BonusPercent
        {
            get
            {
                Initialize();
                return m_BonusPercent;
            }

            protected set
            {
                m_BonusPercent = value;
            }
        }
        #endregion

        public ThemeRegionSurveyClueConfig()
        {
            // Rows of this type are marked as carrying no bonus data.
            m_HasBonus = false;
        }

        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }
            // The setters never call Initialize, so these assignments cannot re-enter the method.
            // Once m_Initialized is true, a repeat call has already returned false.
            CondType = QueryInt("CondType");
            CondValue = QueryInt("CondValue");
            NeedCount = QueryInt("NeedCount");
            TextKey = QueryString("TextKey");
            BonusPercent = QueryInt("BonusPercent");
            // The first load returns base.Initialize's result.
            return base.Initialize();
        }

    }
}
