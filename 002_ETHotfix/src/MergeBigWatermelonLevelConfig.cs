/*
 * Holds one row of a merge-game level table. The row has a Group, a Score and three reward slots,
 * each pairing a BonusId with a BonusNum. Every getter calls Initialize first. The first call
 * reads all eight integer columns by name, stores them through the protected setters and then
 * returns base.Initialize(), while later calls return false straight away. The setters assign
 * fields directly, so loading from inside Initialize never loops back into a getter.
 */
using ETModel;

namespace ETHotfix
{
    public class MergeBigWatermelonLevelConfig : IConfig
    {
        protected int m_Group;

        protected int m_Score;

        /// <summary>
        /// Reward slot 1 is BonusId1 with BonusNum1. Slots 2 and 3 follow the same id/count
        /// pattern.
        /// </summary>
        protected int m_BonusId1;

        protected int m_BonusNum1;

        protected int m_BonusId2;

        protected int m_BonusNum2;

        protected int m_BonusId3;

        protected int m_BonusNum3;

        public int Group
        {
            get
            {
                // Reading Score, for example, also loads Group and all bonus columns on the first
                // access.
                Initialize();
                return m_Group;
            }
            protected set
            {
                m_Group = value;
            }
        }

        public int Score
        {
            get
            {
                Initialize();
                return m_Score;
            }
            protected set
            {
                m_Score = value;
            }
        }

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

        public MergeBigWatermelonLevelConfig()
            : base()
        {
            // Set before any load, so the flag is true by the time Initialize first runs.
            m_HasBonus = true;
        }

        public override bool Initialize()
        {
            // Subsequent calls leave the stored values untouched.
            if (m_Initialized)
            {
                return false;
            }
            // Each column is fetched by its exact name. A mismatch between these strings and the
            // data columns would leave that field with whatever QueryInt yields for it.
            Group = QueryInt("Group");
            Score = QueryInt("Score");
            BonusId1 = QueryInt("BonusId1");
            BonusNum1 = QueryInt("BonusNum1");
            BonusId2 = QueryInt("BonusId2");
            BonusNum2 = QueryInt("BonusNum2");
            BonusId3 = QueryInt("BonusId3");
            BonusNum3 = QueryInt("BonusNum3");
            // The base step runs after all eight fields are filled.
            return base.Initialize();
        }
    }
}
