/*
 * Groups adventure activity rows by Level so all rows of one level can be fetched together, and
 * tracks the highest level seen.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    [Config]
    public class ActivityAdventureConfigCategory : ActivityConfigCategory
    {
        Dictionary<int, List<ActivityAdventureConfig>> m_Configs;
        /// <summary>
        /// Starts at 0, so MaxLevel stays 0 when no row has a positive level.
        /// </summary>
        int m_MaxLevel;

        public int MaxLevel => m_MaxLevel;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            m_Configs = new Dictionary<int, List<ActivityAdventureConfig>>();
            foreach (KeyValuePair<int, ActivityConfig> pair in dict)
            {
                // Every row must be an ActivityAdventureConfig: the as cast gives null for any
                // other type, and the next line then throws.
                ActivityAdventureConfig config = pair.Value as ActivityAdventureConfig;
                if (config.Level > m_MaxLevel)
                {
                    m_MaxLevel = config.Level;
                }
                if (!m_Configs.TryGetValue(config.Level, out List<ActivityAdventureConfig> configs))
                {
                    configs = new List<ActivityAdventureConfig>();
                    m_Configs.Add(config.Level, configs);
                }
                configs.Add(config);
            }
        }

        /// <summary>
        /// Returns the list built at initialization, shared rather than copied, or null for a level
        /// with no rows.
        /// </summary>
        public List<ActivityAdventureConfig> GetLevelConfigs(int level)
        {
            if (m_Configs.TryGetValue(level, out List<ActivityAdventureConfig> result))
                return result;
            return null;
        }

        public static ActivityAdventureConfigCategory Instance;
        public override System.Type ConfigType => typeof(ActivityAdventureConfig);
        public override string ConfigFile => "Activity/ActivityAdventureConfig";
        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
