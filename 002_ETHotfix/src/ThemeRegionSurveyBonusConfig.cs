/*
 * Holds one region-survey bonus row, made of TargetType, Quality, a StarMin and StarMax pair, a
 * TierMin and TierMax pair, and BonusPercent, all read as integers. Every getter calls Initialize
 * first, so the first read of any property loads all seven columns, and later reads return the
 * stored fields. The class only stores these values and does not test any star or tier value
 * against the bounds.
 */
using ETModel;

namespace ETHotfix
{
    public class ThemeRegionSurveyBonusConfig : IConfig
    {
        #region Base
        protected int m_TargetType;
        public int TargetType
        {
            get
            {
                Initialize();
                return m_TargetType;
            }

            protected set
            {
                m_TargetType = value;
            }
        }
        protected int m_Quality;
        public int Quality
        {
            get
            {
                Initialize();
                return m_Quality;
            }

            protected set
            {
                m_Quality = value;
            }
        }
        /// <summary>
        /// StarMin and StarMax are read as two independent columns. The class does not check that
        /// the minimum is no larger than the maximum.
        /// </summary>
        protected int m_StarMin;
        public int StarMin
        {
            get
            {
                Initialize();
                return m_StarMin;
            }

            protected set
            {
                m_StarMin = value;
            }
        }
        protected int m_StarMax;
        public int StarMax
        {
            get
            {
                Initialize();
                return m_StarMax;
            }

            protected set
            {
                m_StarMax = value;
            }
        }
        /// <summary>
        /// TierMin and TierMax are stored as read, and neither pair of bounds is ever compared with
        /// the other.
        /// </summary>
        protected int m_TierMin;
        public int TierMin
        {
            get
            {
                Initialize();
                return m_TierMin;
            }

            protected set
            {
                m_TierMin = value;
            }
        }
        protected int m_TierMax;
        public int TierMax
        {
            get
            {
                Initialize();
                return m_TierMax;
            }

            protected set
            {
                m_TierMax = value;
            }
        }
        /// <summary>
        /// BonusPercent is kept as the raw integer from the table, with no scaling here: a stored
        /// 15 is returned as 15, and callers do any percentage arithmetic.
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

        public ThemeRegionSurveyBonusConfig()
        {
            // This row type is flagged as carrying no bonus data, although it has a BonusPercent
            // column.
            m_HasBonus = false;
        }

        public override bool Initialize()
        {
            // A repeat call returns false and does not reread any column.
            if (m_Initialized)
            {
                return false;
            }
            // All seven columns are read through setters that do not call Initialize, so the
            // fields can be filled without recursion.
            TargetType = QueryInt("TargetType");
            Quality = QueryInt("Quality");
            StarMin = QueryInt("StarMin");
            StarMax = QueryInt("StarMax");
            TierMin = QueryInt("TierMin");
            TierMax = QueryInt("TierMax");
            BonusPercent = QueryInt("BonusPercent");
            // The result of the first load comes from base.Initialize.
            return base.Initialize();
        }

    }
}
