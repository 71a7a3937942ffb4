/*
 * Indexes question rows by Group, then by Index within each group, and publishes itself through
 * Instance in EndInit. Lookups return null or 0 for an unknown group. The methods that return
 * lists build a new list on each call, so callers can change that list without touching the index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    [Config((int)ETModel.ConfigType.Client)]
    public class ThemeQuestionPoolConfigCategory: ACategory<ThemeQuestionPoolConfig>
    {
        // Group, Index, QConfig
        private Dictionary<int, Dictionary<int, ThemeQuestionPoolConfig>> m_Groups;

        public static ThemeQuestionPoolConfigCategory Instance;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            m_Groups = new Dictionary<int, Dictionary<int, ThemeQuestionPoolConfig>>();
            foreach (var qc in dict.Values)
            {
                if (!m_Groups.TryGetValue(qc.Group, out var group))
                {
                    group = new Dictionary<int, ThemeQuestionPoolConfig>();
                    m_Groups.Add(qc.Group, group);
                }
                // Dictionary.Add throws if two rows in one group share the same Index.
                group.Add(qc.Index, qc);
            }
        }

        public ThemeQuestionPoolConfig GetConfig(int group, int index)
        {
            return m_Groups.Get(group, index);
        }

        /// <summary>
        /// Returns how many questions the group holds, not its largest Index value. The two agree
        /// only when indices run 1..n without gaps; for example, indices 1, 2 and 5 give 3. An
        /// unknown group gives 0.
        /// </summary>
        public int GetMaxIndex(int group)
        {
            if (!m_Groups.TryGetValue(group, out var dict)) return 0;
            return dict.Count;
        }

        public List<int> GetGroups()
        {
            return m_Groups.Keys.ToList();
        }

        public List<ThemeQuestionPoolConfig> GetConfigs(int group)
        {
            if (!m_Groups.TryGetValue(group, out var configs)) return null;
            return configs.Values.ToList();
        }

        /// <summary>
        /// The keys come from each row's own Index, in the inner dictionary's enumeration order.
        /// </summary>
        public List<int> GetGroupKeys(int group)
        {
            if (!m_Groups.TryGetValue(group, out var configs)) return null;
            var keys = new List<int>();
            foreach (var c in configs.Values)
            {
                keys.Add(c.Index);
            }
            return keys;
        }
        
        public override Type ConfigType
        {
            get
            {
                return typeof (ThemeQuestionPoolConfig);
            }
        }

        public override string ConfigFile
        {
            get { return "Theme/ThemeQuestionPoolConfig"; }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
