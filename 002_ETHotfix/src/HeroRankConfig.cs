/*
 * Holds one row of the HeroRankConfig table, loaded lazily: each getter runs Initialize. On first
 * use Initialize reads OpenDay, the explore and PvP unit ids and their hot values through
 * QueryInt, and once m_Initialized is set it returns false without rereading.
 * HeroRankConfigCategory groups these rows by OpenDay.
 */
using ETModel;

namespace ETHotfix
{
    public class HeroRankConfig : IConfig
    {
        protected int m_OpenDay;
        protected int m_ExploreUnitId;
        protected int m_ExploreHot;
        protected int m_PvpUnitId;
        protected int m_PvpHot;

        public HeroRankConfig()
        {
            // Sets the base flag m_HasBonus to false for this table, the opposite of
            // HeroPoetryLevelConfig.
            m_HasBonus = false;
        }

        /// <summary>
        /// The properties are assigned through their setters, which do not call Initialize, so
        /// filling them here does not recurse.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized == true)
            {
                return false;
            }
            OpenDay = QueryInt("OpenDay");
            ExploreUnitId = QueryInt("ExploreUnitId");
            ExploreHot = QueryInt("ExploreHot");
            PvpUnitId = QueryInt("PvpUnitId");
            PvpHot = QueryInt("PvpHot");
            return base.Initialize();
        }

        public int OpenDay
        {
            get
            {
                Initialize();
                return this.m_OpenDay;
            }
            protected set
            {
                this.m_OpenDay = value;
            }
        }

        public int ExploreUnitId
        {
            get
            {
                Initialize();
                return this.m_ExploreUnitId;
            }
            protected set
            {
                this.m_ExploreUnitId = value;
            }
        }

        public int ExploreHot
        {
            get
            {
                Initialize();
                return this.m_ExploreHot;
            }
            protected set
            {
                this.m_ExploreHot = value;
            }
        }

        public int PvpUnitId
        {
            get
            {
                Initialize();
                return this.m_PvpUnitId;
            }
            protected set
            {
                this.m_PvpUnitId = value;
            }
        }

        public int PvpHot
        {
            get
            {
                Initialize();
                return this.m_PvpHot;
            }
            protected set
            {
                this.m_PvpHot = value;
            }
        }
    }
}
