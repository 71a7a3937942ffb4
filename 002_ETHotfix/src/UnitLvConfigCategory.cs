/*
 * Indexes the unit level table by skill column to answer when each skill unlocks, how many levels
 * a skill has at a given unit level, and where the level cap and upgrade type stand. OnInitialized
 * builds per-skill lists of unlock levels for the main Skill, GreenSkill and PurpleSkill columns,
 * plus the highest skill index per column. The query methods then pick a column from quality and,
 * for some, the unit's force. Skill levels also draw on the quality-skill, link-skill and
 * awaken-hero categories. GetConfig and the skill-level count stop at the first larger value, so
 * they rely on row keys enumerating in ascending order.
 */
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    [ETModel.ConfigAttribute(-1073741568)]
    public class UnitLvConfigCategory : ETModel.ACategory<UnitLvConfig>
    {
        /// <summary>
        /// Row keys in dictionary enumeration order; GetConfig walks them expecting ascending
        /// levels.
        /// </summary>
        private List<int> m_Keys;
        /// <summary>
        /// Maps a skill index to the unit levels at which each further level of that skill unlocks,
        /// taken from the main Skill column; the next two dictionaries hold the same for
        /// PurpleSkill and GreenSkill.
        /// </summary>
        private Dictionary<int, List<int>> m_SkillDict;
        private Dictionary<int, List<int>> m_PurpleSkillDict;
        private Dictionary<int, List<int>> m_GreenSkillDict;
        /// <summary>
        /// Highest skill index seen per column: slot 0 is the main Skill column, slot 1 GreenSkill,
        /// slot 2 PurpleSkill.
        /// </summary>
        private Dictionary<int, int> m_MaxSkillNum;

        /// <summary>
        /// Number of slots in m_MaxSkillNum, one per skill column.
        /// </summary>
        private const int MaxSkillLevel = 3;
        public static UnitLvConfigCategory Instance;
        
        protected override void OnInitialized()
        {
            base.OnInitialized();

            m_Keys = new List<int>(dict.Keys);

            m_SkillDict = new Dictionary<int, List<int>>();
            m_PurpleSkillDict = new Dictionary<int, List<int>>();
            m_GreenSkillDict = new Dictionary<int, List<int>>();

            m_MaxSkillNum = new Dictionary<int, int>();
            // Every column starts at 1, so a table with no skill entries still reports one skill.
            for (int i = 0; i < MaxSkillLevel; i++)
            {
                m_MaxSkillNum[i] = 1;
            }

            // Skill index 1 gets its first level at unit level 1 in every column, before any row
            // is read.
            m_SkillDict[1] = new List<int>() { 1};
            m_PurpleSkillDict[1] = new List<int>() { 1 };
            m_GreenSkillDict[1] = new List<int>() { 1 };

            int count = m_Keys.Count;
            
            for (int i = 0; i < count; i++)
            {
                UnitLvConfig config = Get(m_Keys[i]);

                int id = config.Skill;
                if (id > 0)
                {
                    if (!m_SkillDict.ContainsKey(id))
                    {
                        m_SkillDict[id] = new List<int>();
                    }

                    // A row's skill unlocks at the next level, except row 100, which unlocks at
                    // 100 itself. E.g. row 20 with Skill 2 appends 21 to m_SkillDict[2].
                    m_SkillDict[id].Add(config.Id == 100 ? config.Id : config.Id + 1);
                    if (m_MaxSkillNum[0] < id)
                    {
                        m_MaxSkillNum[0] = id;
                    }
                }

                // Same steps for the green column, tracked in slot 1.
                id = config.GreenSkill;
                if (id > 0)
                {
                    if (!m_GreenSkillDict.ContainsKey(id))
                    {
                        m_GreenSkillDict[id] = new List<int>();
                    }

                    m_GreenSkillDict[id].Add(config.Id == 100 ? config.Id : config.Id + 1);
                    if (m_MaxSkillNum[1] < id)
                    {
                        m_MaxSkillNum[1] = id;
                    }
                }

                // Same steps for the purple column, tracked in slot 2.
                id = config.PurpleSkill;
                if (id > 0)
                {
                    if (!m_PurpleSkillDict.ContainsKey(id))
                    {
                        m_PurpleSkillDict[id] = new List<int>();
                    }

                    m_PurpleSkillDict[id].Add(config.Id == 100 ? config.Id : config.Id + 1);
                    if (m_MaxSkillNum[2] < id)
                    {
                        m_MaxSkillNum[2] = id;
                    }
                }
            }
        }


        /// <summary>
        /// Returns the last row whose key is below level; a key of 100 is always taken when
        /// reached. Falls back to row 1 when the first key already reaches level. With keys 1, 10
        /// and 20, level 15 gives row 10 and level 10 gives row 1.
        /// </summary>
        private UnitLvConfig GetConfig(int level)
        {
            UnitLvConfig ret = null;

            for (int i = 0; i < m_Keys.Count; i++)
            {
                int lv = m_Keys[i];
                if (level <= lv && lv != 100)
                {
                    break;
                }
                ret = Get(lv);
            }

            if (ret == null)
            {
                ret = Get(1);
            }
            return ret;
        }

        /// <summary>
        /// Once lv is past the Upper of the GetMax row, the quality cap alone applies. Otherwise
        /// the cap is the smaller of the quality cap and the Upper of the row that GetConfig finds
        /// for lv.
        /// </summary>
        public int GetUpper(int unitId,int lv,int quality)
        {
            UnitLvConfig config = GetConfig(lv);
            UnitLvConfig lastConfig = GetMax();

            int lvlimit = UnitQualityConfigCategory.Instance.GetMaxLevelByQuality(unitId, quality);

            if (lv > lastConfig.Upper)
            {
                return lvlimit;
            }
            return Math.Min(lvlimit, config.Upper);
        }
        
        /// <summary>
        /// At the quality's max level the result is Imporve when this quality is the unit's
        /// highest, and Limit otherwise. At the current row's Upper it is Star when a row keyed by
        /// that Upper exists, except for row 100 past level 100. In every other case it is
        /// Ordinary.
        /// </summary>
        public int GetUpgradeType(int unitId,int level, int quality, UnitType type,int resonateLevel)
        {
            int maxLevel = UnitQualityConfigCategory.Instance.GetMaxLevelByQuality(unitId, quality);
            if (level >= maxLevel)
            {
                if (UnitQualityConfigCategory.Instance.GetIsMaxQuality(unitId, quality))
                {
                    return (int)EquipUpgradeType.Imporve;
                }
                return (int)EquipUpgradeType.Limit;
            }

            UnitLvConfig config = Instance.GetConfig(level);
            if (level >= config.Upper)
            {
                UnitLvConfig upConfig = Instance.Get(config.Upper);
                if (upConfig == null || (config.Id == 100 && level > 100))
                    return (int)EquipUpgradeType.Ordinary;

                return (int)EquipUpgradeType.Star;
            }
            return (int)EquipUpgradeType.Ordinary;
        }

        /// <summary>
        /// Counts the unlock levels up to level in the column chosen by quality, may raise that
        /// count from the quality-skill table, and may add one for awakening. A result of 0 means
        /// the skill is not unlocked.
        /// </summary>
        public int GetSkillLv(int skillIndex, int level, int quality,int unitid,int awaken,int trueQuality,int linkQuality)
        {
            int skillLv = 0;

            Dictionary<int, List<int>> dict = null;

            var force = UnitConfigCategory.Instance.Get(unitid).GetUnitForce();

            // Index 5 is the link skill: only SpiritRealm units have it, and its level comes from
            // linkQuality.
            if (skillIndex == 5)
            {
                if (force == UnitForce.SpiritRealm)
                    return UnitLinkSkillConfigCategory.Instance.GetSkillLv(linkQuality);
                else
                    return 0;
            }

            // Quality 0 and 1 use the green column and 2 the purple one; higher qualities use
            // purple for Common units and the main Skill column for the rest.
            switch (quality)
            {
                case 0:
                case 1:
                    {
                        dict = m_GreenSkillDict;
                        break;
                    }
                case 2:
                    {
                        dict = m_PurpleSkillDict;
                        break;
                    }
                default:
                    {
                        if (force == UnitForce.Common)
                            dict = m_PurpleSkillDict;
                        else
                            dict = m_SkillDict;
                        break;
                    }
            }


            // Stops at the first unlock level above level, so the list must be ascending. E.g. [1,
            // 21, 41] at level 30 counts 2.
            if (dict.TryGetValue(skillIndex, out var skillList))
            {
                for (int i = 0; i < skillList.Count; i++)
                {
                    int item = skillList[i];
                    if (level < item)
                    {
                        break;
                    }
                    skillLv += 1;
                }
            }

            // Only an unlocked skill can be lifted by the trueQuality entry; a locked one stays 0.
            if (skillLv > 0)
            {
                int subSkillLv = UnitQualitySkillConfigCategory.Instance.GetSkillLv(skillIndex, trueQuality, unitid);
                skillLv = Math.Max(skillLv, subSkillLv);
            }

            // Awakening adds one level only from skill level 3 up: index 1 checks the main skill,
            // and higher indexes check the child skill with that index.
            if (UnitAwakenHeroConfigCategory.Instance.HaveAwakenData(unitid) && skillLv >= 3)
            {
                if(skillIndex == 1 && UnitAwakenHeroConfigCategory.Instance.AwakenMainSkill(unitid,awaken,level))
                {
                    skillLv++;
                }
                else if(skillIndex>1 && UnitAwakenHeroConfigCategory.Instance.AwakenChildSkill(unitid, awaken, skillIndex,level))
                {
                    skillLv++;
                }
            }

            return skillLv;
        }

        /// <summary>
        /// Reads the row keyed exactly by level and returns its column value minus one, using green
        /// for quality 0 or 1, purple for 2 and the main column otherwise. A zero column gives -1,
        /// as do level 100 and a missing row.
        /// </summary>
        public int GetUpgradeSkillIndex(int level,int quality)
        {
            if (level == 100)
            {
                return -1;
            }
            UnitLvConfig config = Get(level);
            if(config != null)
            {
                switch (quality)
                {
                    case 0:
                    case 1:
                    {
                        return config.GreenSkill - 1;
                    }
                    case 2:
                    {
                        return config.PurpleSkill - 1;
                    }
                    default:
                    {
                        return config.Skill - 1;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns 1 when the row at exactly level unlocks a skill in the quality's column and 0
        /// when it does not; a level with no row gives 1.
        /// </summary>
        public int GetUpgradeSkillLv(int level,int quality)
        {
            UnitLvConfig config = Get(level);
            if (config != null)
            {
                switch (quality)
                {
                    case 0:
                    case 1:
                        {
                            return config.GreenSkill > 0 ? 1 : 0;
                        }
                    case 2:
                        {
                            return config.PurpleSkill>0?1:0;
                        }
                    default:
                        {
                            return config.Skill>0?1:0;
                        }
                }
            }
            return 1;
        }

        /// <summary>
        /// Returns the unit level at which the skill's first level unlocks (the first list entry)
        /// and the quality needed for skillLv; -1 in either slot means none. Unlike GetSkillLv,
        /// qualities above 2 always use the main Skill column, whatever the force.
        /// </summary>
        public (int, int) GetSkillNeedLv(int skillIndex, int skillLv, int quality, int unitid, int trueQuality)
        {
            List<int> skillList;
            int level = -1;
            int curquality = -1;

            var force = UnitConfigCategory.Instance.Get(unitid).GetUnitForce();

            switch (quality)
            {
                case 0:
                case 1:
                {
                    m_GreenSkillDict.TryGetValue(skillIndex, out skillList);
                    break;
                }
                case 2:
                {
                    m_PurpleSkillDict.TryGetValue(skillIndex, out skillList);
                    break;
                }
                default:
                {
                    m_SkillDict.TryGetValue(skillIndex, out skillList);
                    break;
                }
            }

            if (skillList != null && skillList.Count > 0)
            {
                level = skillList[0];
            }

            // Level 1 needs no quality; higher levels ask the quality-skill table using
            // trueQuality.
            if (skillLv > 1)
            {
                curquality = UnitQualitySkillConfigCategory.Instance.GetSkillNeedQuality(skillIndex, skillLv, trueQuality,unitid);
            }

            // For a SpiritRealm link skill, the link table's quality replaces the value above; it
            // is -1 if no row has Id skillLv.
            if(skillIndex == 5 && force == UnitForce.SpiritRealm)
            {
                curquality = UnitLinkSkillConfigCategory.Instance.GetSkillQuality(skillLv);
            }

            return (level, curquality);
        }

        /// <summary>
        /// SpiritRealm units have a fixed count of 5. A quality outside 0..2 falls back to the
        /// purple column's slot (2) for Common units and to the green one's (1) otherwise.
        /// </summary>
        public int GetMaxSkillNum(int quality, UnitForce force)
        {
            if (force == UnitForce.SpiritRealm)
                return 5;

            // Only slots 0 to 2 exist, and quality is used as the slot directly, so quality 0
            // reads slot 0, which holds the main Skill column's maximum.
            if (!m_MaxSkillNum.ContainsKey(quality))
            {
                if (force == UnitForce.Common)
                    quality = 2;
                else
                    quality = 1;
            }
            return m_MaxSkillNum[quality];
        }

        #region 配置类


        public override Type ConfigType
        {
            get
            {
                return typeof(ETHotfix.UnitLvConfig);
            }
        }

        public override String ConfigFile
        {
            get
            {
                return "Unit/UnitLvConfig";
            }
        }

        /// <summary>
        /// Publishes this table as Instance once base loading finishes.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
        #endregion
    }
}
