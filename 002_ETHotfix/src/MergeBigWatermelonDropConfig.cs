/*
 * Holds one row of a merge-game drop table with five integer columns: Level, MinMergedTier,
 * MaxMergedTier, DropTier and Weight. Each getter calls Initialize, which on its first run reads
 * all five columns by name through the protected setters and then returns base.Initialize(). Later
 * calls return false. Values are stored as read, with no range or ordering checks between the two
 * tier bounds.
 */
using ETModel;

namespace ETHotfix
{
    public class MergeBigWatermelonDropConfig : IConfig
    {
        protected int m_Level;

        protected int m_MinMergedTier;

        protected int m_MaxMergedTier;

        protected int m_DropTier;

        protected int m_Weight;

        public int Level
        {
            get
            {
                // One read fills every column, so later reads are plain field returns.
                Initialize();
                return m_Level;
            }
            protected set
            {
                m_Level = value;
            }
        }

        public int MinMergedTier
        {
            get
            {
                Initialize();
                return m_MinMergedTier;
            }
            protected set
            {
                m_MinMergedTier = value;
            }
        }

        public int MaxMergedTier
        {
            get
            {
                Initialize();
                return m_MaxMergedTier;
            }
            protected set
            {
                m_MaxMergedTier = value;
            }
        }

        public int DropTier
        {
            get
            {
                Initialize();
                return m_DropTier;
            }
            protected set
            {
                m_DropTier = value;
            }
        }

        public int Weight
        {
            get
            {
                Initialize();
                return m_Weight;
            }
            protected set
            {
                m_Weight = value;
            }
        }

        public MergeBigWatermelonDropConfig()
            : base()
        {
            // Unlike the other row types here, this one sets the reward flag to false, because it
            // has no reward columns.
            m_HasBonus = false;
        }

        public override bool Initialize()
        {
            if (m_Initialized)
            {
                // A false result means the row was already loaded.
                return false;
            }
            Level = QueryInt("Level");
            MinMergedTier = QueryInt("MinMergedTier");
            MaxMergedTier = QueryInt("MaxMergedTier");
            DropTier = QueryInt("DropTier");
            Weight = QueryInt("Weight");
            // Called last so the five fields are filled before the base step.
            return base.Initialize();
        }
    }
}
