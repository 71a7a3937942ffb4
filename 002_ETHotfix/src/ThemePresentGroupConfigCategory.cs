/*
 * Indexes the present-group rows by Group into lists and publishes itself through Instance when
 * EndInit runs. OnInitialized walks the base dictionary and appends each row to the list for its
 * group, so the order within a list follows dictionary enumeration order.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [Config((int)ETModel.ConfigType.Client)]
    public class ThemePresentGroupConfigCategory: ACategory<ThemePresentGroupConfig>
    {
        private Dictionary<int, List<ThemePresentGroupConfig>> m_Groups;

        public static ThemePresentGroupConfigCategory Instance;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            m_Groups = new Dictionary<int, List<ThemePresentGroupConfig>>();
            dict.Foreach((int key, ThemePresentGroupConfig val) =>
            {
                if (!m_Groups.ContainsKey(val.Group))
                {
                    m_Groups.Add(val.Group, new List<ThemePresentGroupConfig>());
                }
                m_Groups[val.Group].Add(val);
            });
        }

        public List<ThemePresentGroupConfig> GetConfigs(int group)
        {
            if (m_Groups.TryGetValue(group, out var configs)) return configs;
            return null;
        }

        /// <summary>
        /// Returns the row at position no in the group's list. It returns null when the group is
        /// unknown or when no is at or past the list's count, so a group of 3 rows gives null for
        /// no 3.
        /// </summary>
        public ThemePresentGroupConfig GetConfig(int group, int no)
        {
            if (m_Groups.TryGetValue(group, out var configs))
            {
                if (configs.Count <= no) return null;
                return configs[no];
            }
            return null;
        }
        
        public override System.Type ConfigType
        {
            get
            {
                return typeof (ThemePresentGroupConfig);
            }
        }

        public override string ConfigFile
        {
            get { return "Theme/ThemePresentGroupConfig"; }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
