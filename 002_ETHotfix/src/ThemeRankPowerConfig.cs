/*
 * Holds one row of a rank reward table: a Min and Max bound and six bonus slots, each an id column
 * paired by suffix with an amount column, all read as integers. Every getter calls Initialize
 * first, so the first read of any property loads all fourteen columns, and later reads return the
 * cached fields. Max and Min override members of RankBonusConfig, so code that uses them through
 * the base type also triggers this lazy load. Unlike the other row types here, this one is flagged
 * as carrying bonus data.
 */
using ETModel;

namespace ETHotfix
{
    public class ThemeRankPowerConfig : RankBonusConfig
    {
        #region Base
        /// <summary>
        /// Max and Min are stored exactly as read, and this class does not check that Min is no
        /// larger than Max.
        /// </summary>
        protected int m_Max;
        public override int Max
        {
            get
            {
                // Base-class code reading Max through the override still loads the row first,
                // because the getter calls Initialize before returning the field.
                Initialize();
                return m_Max;
            }

            protected set
            {
                m_Max = value;
            }
        }
        protected int m_Min;
        public override int Min
        {
            get
            {
                Initialize();
                return m_Min;
            }

            protected set
            {
                m_Min = value;
            }
        }
        /// <summary>
        /// BonusId1 to BonusId6 and BonusNum1 to BonusNum6 are read as separate columns. Nothing
        /// here ties an id to its amount except the shared number suffix, and nothing skips slots
        /// that hold zero.
        /// </summary>
        protected int m_BonusId1;
        public int BonusId1
        {
            get
            {
                Initialize();
                return m_BonusId1;
            }

            protected set
            {
                m_BonusId1 = value;
            }
        }
        protected int m_BonusNum1;
        public int BonusNum1
        {
            get
            {
                Initialize();
                return m_BonusNum1;
            }

            protected set
            {
                m_BonusNum1 = value;
            }
        }
        protected int m_BonusId2;
        public int BonusId2
        {
            get
            {
                Initialize();
                return m_BonusId2;
            }

            protected set
            {
                m_BonusId2 = value;
            }
        }
        protected int m_BonusNum2;
        public int BonusNum2
        {
            get
            {
                Initialize();
                return m_BonusNum2;
            }

            protected set
            {
                m_BonusNum2 = value;
            }
        }
        protected int m_BonusId3;
        public int BonusId3
        {
            get
            {
                Initialize();
                return m_BonusId3;
            }

            protected set
            {
                m_BonusId3 = value;
            }
        }
        protected int m_BonusNum3;
        public int BonusNum3
        {
            get
            {
                Initialize();
                return m_BonusNum3;
            }

            protected set
            {
                m_BonusNum3 = value;
            }
        }
        protected int m_BonusId4;
        public int BonusId4
        {
            get
            {
                Initialize();
                return m_BonusId4;
            }

            protected set
            {
                m_BonusId4 = value;
            }
        }
        protected int m_BonusNum4;
        public int BonusNum4
        {
            get
            {
                Initialize();
                return m_BonusNum4;
            }

            protected set
            {
                m_BonusNum4 = value;
            }
        }
        protected int m_BonusId5;
        public int BonusId5
        {
            get
            {
                Initialize();
                return m_BonusId5;
            }

            protected set
            {
                m_BonusId5 = value;
            }
        }
        protected int m_BonusNum5;
        public int BonusNum5
        {
            get
            {
                Initialize();
                return m_BonusNum5;
            }

            protected set
            {
                m_BonusNum5 = value;
            }
        }
        protected int m_BonusId6;
        public int BonusId6
        {
            get
            {
                Initialize();
                return m_BonusId6;
            }

            protected set
            {
                m_BonusId6 = value;
            }
        }
        protected int m_BonusNum6;
        public int BonusNum6
        {
            get
            {
                Initialize();
                return m_BonusNum6;
            }

            protected set
            {
                m_BonusNum6 = value;
            }
        }
        #endregion

        /// <summary>
        /// Setting m_HasBonus here marks every instance of this type as carrying bonus data before
        /// any column is read.
        /// </summary>
        public ThemeRankPowerConfig()
        {
            m_HasBonus = true;
        }

        public override bool Initialize()
        {
            // A repeat call returns false, so a caller can tell it apart from the first load,
            // whose result comes from base.Initialize.
            if (m_Initialized)
            {
                return false;
            }
            // All fourteen columns are read in one pass through the setters, which never call
            // Initialize, so the assignments cannot recurse. The order is Max, Min, then each id
            // followed by its amount, slots 1 to 6.
            Max = QueryInt("Max");
            Min = QueryInt("Min");
            BonusId1 = QueryInt("BonusId1");
            BonusNum1 = QueryInt("BonusNum1");
            BonusId2 = QueryInt("BonusId2");
            BonusNum2 = QueryInt("BonusNum2");
            BonusId3 = QueryInt("BonusId3");
            BonusNum3 = QueryInt("BonusNum3");
            BonusId4 = QueryInt("BonusId4");
            BonusNum4 = QueryInt("BonusNum4");
            BonusId5 = QueryInt("BonusId5");
            BonusNum5 = QueryInt("BonusNum5");
            BonusId6 = QueryInt("BonusId6");
            BonusNum6 = QueryInt("BonusNum6");
            // The first load returns whatever base.Initialize reports.
            return base.Initialize();
        }

    }
}
