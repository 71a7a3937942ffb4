/*
 * Indexes hero boost gift unit rows, loaded from the Theme folder, first by Group and then by
 * Hero. OnInitialized builds this two-level map from the base dictionary, and EndInit publishes
 * the category as Instance. Exists, GetConfig and GetConfigs answer lookups against the map, and
 * each row reads Group, Hero and Recommend lazily through Initialize.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [Config]
    public class HeroBoostGiftUnitConfigCategory : ACategory<HeroBoostGiftUnitConfig>
    {
        /// <summary>
        /// Outer key is Group, inner key is Hero, so each Group and Hero pair maps to exactly one
        /// row.
        /// </summary>
        private Dictionary<int, Dictionary<int, HeroBoostGiftUnitConfig>> m_Groups;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            m_Groups = new Dictionary<int, Dictionary<int, HeroBoostGiftUnitConfig>>();
            foreach (var config in dict.Values)
            {
                // Creates a group's inner map the first time that group appears.
                if (!m_Groups.TryGetValue(config.Group, out var collection))
                {
                    collection = new Dictionary<int, HeroBoostGiftUnitConfig>();
                    m_Groups.Add(config.Group, collection);
                }
                // Dictionary.Add throws when a group already holds this Hero, so the table must
                // keep Hero unique within each Group.
                collection.Add(config.Hero, config);
            }
        }

        /// <summary>
        /// classId is matched against the Hero key; an unknown group gives false rather than
        /// throwing.
        /// </summary>
        public bool Exists(int group, int classId)
        {
            if (!m_Groups.TryGetValue(group, out var collection)) return false;
            return collection.ContainsKey(classId);
        }

        public HeroBoostGiftUnitConfig GetConfig(int group, int classId)
        {
            if (!m_Groups.TryGetValue(group, out var collection)) return null;
            // An unknown group gives null before the inner lookup runs.
            return collection.GetValue(classId);
        }

        /// <summary>
        /// Returns the inner map itself rather than a copy, so edits by the caller change the
        /// index.
        /// </summary>
        public Dictionary<int, HeroBoostGiftUnitConfig> GetConfigs(int group)
        {
            if (!m_Groups.TryGetValue(group, out var collection)) return null;
            return collection;
        }

        public override System.Type ConfigType { get { return typeof(HeroBoostGiftUnitConfig); } }
        public override string ConfigFile { get { return "Theme/HeroBoostGiftUnitConfig"; } }
        public static HeroBoostGiftUnitConfigCategory Instance;
        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }

    public class HeroBoostGiftUnitConfig : IConfig
    {
        protected int m_Group;
        public int Group
        {
            get
            {
                this.Initialize();
                return this.m_Group;
            }
            protected set
            {
                this.m_Group = value;
            }
        }

        protected int m_Hero;
        public int Hero
        {
            get
            {
                this.Initialize();
                return this.m_Hero;
            }
            protected set
            {
                this.m_Hero = value;
            }
        }

        protected bool m_Recommend;
        public bool Recommend
        {
            get
            {
                this.Initialize();
                return this.m_Recommend;
            }
            protected set
            {
                this.m_Recommend = value;
            }
        }

        public HeroBoostGiftUnitConfig()
        {
            m_HasBonus = false;
        }

        /// <summary>
        /// Reads the three columns once, with Recommend parsed as a boolean; later calls return
        /// false without reading again.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized) return false;
            this.Group = this.QueryInt("Group");
            this.Hero = this.QueryInt("Hero");
            this.Recommend = this.QueryBoolean("Recommend");
            return base.Initialize();
        }
    }

}
