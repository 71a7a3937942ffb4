/*
 * Loads the theme rows and builds lookup indexes over them: rows grouped by GroupId, gift type to
 * row id, ids of rows that have a charge item, the items of each group's first row, score items,
 * the first items of rank and guild-war themes, and rows per ThemeId. OnInitialized rebuilds every
 * index from scratch. Instance is published in EndInit, after the base has finished, for
 * ThemesConfig.Group and other static lookups.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [Config((int)ETModel.ConfigType.Client)]
    public class ThemesConfigCategory: ACategory<ThemesConfig>
    {
        private Dictionary<int, ThemeGroupConfig> m_Groups = null;
        private Dictionary<string, int> m_Gift2ID;
        private HashSet<int> m_ExpiredItems;
        private Dictionary<int, List<int>> m_Item2Themes;
        private HashSet<int> m_UpgradeSet;
        private HashSet<int> m_RedItems;

        // 积分
        private Dictionary<int, List<int>> m_ScoreItems;
        private Dictionary<int, List<ThemesConfig>> m_ThemeDict;
        public static ThemesConfigCategory Instance;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            m_Groups = new Dictionary<int, ThemeGroupConfig>();
            m_Gift2ID = new Dictionary<string, int>();
            m_UpgradeSet = new HashSet<int>();
            m_ExpiredItems = new HashSet<int>();
            m_Item2Themes = new Dictionary<int, List<int>>();

            m_RedItems = new HashSet<int>();
            
            m_ScoreItems = new Dictionary<int, List<int>>();
            m_ThemeDict = new Dictionary<int, List<ThemesConfig>>();

            // Every row passes through all the indexes in one pass, in the base dictionary's
            // enumeration order. That order decides which row of a group becomes Main.
            foreach (var kv in dict)
            {
                var id = kv.Key;
                var gift = kv.Value.GiftType;
                if (!string.IsNullOrEmpty(gift))
                {
                    // Dictionary.Add throws if two rows declare the same gift type.
                    m_Gift2ID.Add(gift, id);
                }

                var charge = kv.Value.ChargeItem;
                if (!string.IsNullOrEmpty(charge))
                {
                    m_UpgradeSet.Add(id);
                }

                // The first row seen for a GroupId creates the group and becomes its Main. Only
                // that row's Items feed the expired-item set and the item-to-theme index; later
                // rows of the group are only added to the group.
                if (!m_Groups.TryGetValue(kv.Value.GroupId, out var tcg))
                {
                    tcg = ThemeGroupConfig.Create(kv.Value);
                    m_Groups.Add(kv.Value.GroupId, tcg);
                    var items = kv.Value.Items;
                    if (items != null)
                    {
                        foreach (var item in items)
                        {
                            m_ExpiredItems.Add(item);
                            m_Item2Themes.Add(item, kv.Key);
                        }
                    }
                }
                else
                {
                    tcg.Add(kv.Value);
                }

                // scores
                if (kv.Value.ScoreItem > 0)
                {
                    // Records this row id against its score item for ContainsItem and GetIDByItem.
                    m_ScoreItems.Add(kv.Value.ScoreItem, kv.Key);
                }

                // Rows of the five rank and guild-war theme types put their first item into the
                // red-item set, but only when Items is non-null and non-empty.
                switch (kv.Value.ThemeId)
                {
                    case (int)ThemeType.ChallengeRank:
                    case (int)ThemeType.ChallengeRechargeRank:
                    case (int)ThemeType.ChallengeConsumeRank:
                    case (int)ThemeType.GuildWar:
                    case (int)ThemeType.GuildGvgPK:
                        if (kv.Value.Items != null && kv.Value.Items.Length > 0)
                        {
                            m_RedItems.Add(kv.Value.Items[0]);
                        }
                        break;
                }

                m_ThemeDict.Add(kv.Value.ThemeId, kv.Value);
            }
        }

        public ThemeGroupConfig GetGroup(int group)
        {
            return m_Groups.GetValue(group);
        }

        /// <summary>
        /// Returns the live index, so any change a caller makes alters what GetGroup sees.
        /// </summary>
        public Dictionary<int, ThemeGroupConfig> GetGroups()
        {
            return m_Groups;
        }

        /// <summary>
        /// An unknown gift type gives 0 rather than throwing.
        /// </summary>
        public int GetIDByGiftType(string gift)
        {
            if (!m_Gift2ID.TryGetValue(gift, out var id)) return 0;
            return id;
        }

        /// <summary>
        /// Returns null when no row has this id, through the null-conditional access.
        /// </summary>
        public string GetGiftType(int id)
        {
            return Get(id)?.GiftType;
        }

        /// <summary>
        /// True only for rows whose ChargeItem was non-empty when the table was loaded.
        /// </summary>
        public bool CanUpgrade(int id)
        {
            return m_UpgradeSet.Contains(id);
        }

        public IEnumerable<string> GetGiftTypes()
        {
            return m_Gift2ID.Keys;
        }

        public bool IsExpireItem(int classId)
        {
            return m_ExpiredItems.Contains(classId);
        }

        public List<int> GetListByItem(int classId)
        {
            return m_Item2Themes.GetValue(classId);
        }

        public bool IsThemeRedItem(int id)
        {
            return m_RedItems.Contains(id);
        }

        public List<ThemesConfig> GetThemeList(int themeId)
        {
            return m_ThemeDict.Get(themeId);
        }
        
        public bool ContainsItem(int classId)
        {
            return m_ScoreItems.ContainsKey(classId);
        }

        public List<int> GetIDByItem(int classId)
        {
            return m_ScoreItems.GetValue(classId);
        }

        public override Type ConfigType
        {
            get { return typeof(ThemesConfig); }
        }

        public override string ConfigFile
        {
            get { return "Theme/ThemesConfig"; }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
