/*
 * Builds lookup tables from CommonConfig arrays on first use: unit and skill id sets, main wall
 * levels, tower open days per race and level counts per chapter. Each getter builds its own cache
 * lazily, so there is no set-up call, and the caches live as long as the singleton. CommonHelper
 * gives a static shortcut to that singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 公共扩展类
    /// </summary>
    [HideInHierarchy]
    public class CommonExHelper : SingleComponent<CommonExHelper>
    {
        /// <summary>
        /// 地炮对策不处理(不同公转时会卡顿)
        /// </summary>
        HashSet<int> m_GroundAgainst;
        /// <summary>
        /// The set is built from CommonConfig.GroundAgainst on the first call and reused
        /// afterwards.
        /// </summary>
        public bool IsGroundAgainst(int unitId)
        {
            if (m_GroundAgainst == null)
            {
                m_GroundAgainst = new HashSet<int>(CommonConfig.GroundAgainst);
            }
            return m_GroundAgainst.Contains(unitId);
        }
        /// <summary>
        /// 控制型技能免疫冷却
        /// </summary>
        HashSet<int> m_ControlRestartCD;
        /// <summary>
        /// Same lazy set pattern, built over CommonConfig.ControlRestartCD.
        /// </summary>
        public bool IsControlRestartCD(int skillId)
        {
            if (m_ControlRestartCD == null)
            {
                m_ControlRestartCD = new HashSet<int>(CommonConfig.ControlRestartCD);
            }
            return m_ControlRestartCD.Contains(skillId);
        }

        /// <summary>
        /// 主场景墙体等级
        /// </summary>
        private Dictionary<int, bool> m_MainWallLevel;
        /// <summary>
        /// With no cache and a null or empty config array, the result is false and nothing is
        /// cached. For example, MainWallLevel {5, 10} makes level 10 true and level 7 false.
        /// </summary>
        public bool GetIsWallLevel(int level)
        {
            int[] array = CommonConfig.MainWallLevel;
            if (m_MainWallLevel == null)
            {
                if (array == null || array.Length == 0)
                {
                    return false;
                }
                else
                {
                    m_MainWallLevel = new Dictionary<int, bool>();
                }
            }

            // The configured levels are written into the dictionary on every call.
            for (int i = 0; i < array.Length; ++i)
            {
                m_MainWallLevel[array[i]] = true;
            }
            return m_MainWallLevel.ContainsKey(level);
        }

        /// <summary>
        /// 各种族爬塔开放天数
        /// </summary>
        private Dictionary<int, HashSet<int>> m_RaceTowerOpenDict;

        public HashSet<int> GetRaceTowerOpenDay(int race)
        {
            // Adds the day to each listed race that has a set. Races not in RaceTowerOpenRaces are
            // ignored.
            void AddArray(int day, int[] array)
            {
                for (int i = 0; i < array.Length; ++i)
                {
                    if (m_RaceTowerOpenDict.ContainsKey(array[i]))
                    {
                        m_RaceTowerOpenDict[array[i]].Add(day);
                    }
                }
            }
            if (m_RaceTowerOpenDict == null)
            {
                m_RaceTowerOpenDict = new Dictionary<int, HashSet<int>>();
                for (int i = 0; i < CommonConfig.RaceTowerOpenRaces.Length; ++i)
                {
                    m_RaceTowerOpenDict[CommonConfig.RaceTowerOpenRaces[i]] = new HashSet<int>();
                }
                //天数关联
                AddArray(1, CommonConfig.RaceTowerOpen_1);
                // For example, a race listed in RaceTowerOpen_1 and RaceTowerOpen_4 ends with open
                // days {1, 4}.
                AddArray(2, CommonConfig.RaceTowerOpen_2);
                AddArray(3, CommonConfig.RaceTowerOpen_3);
                AddArray(4, CommonConfig.RaceTowerOpen_4);
                AddArray(5, CommonConfig.RaceTowerOpen_5);
                AddArray(6, CommonConfig.RaceTowerOpen_6);
                AddArray(7, CommonConfig.RaceTowerOpen_7);
            }

            if (!m_RaceTowerOpenDict.TryGetValue(race, out var value))
            {
                return new HashSet<int>();
            }
            else
            {
                // Returns the cached set itself, so a caller that changes it changes the cache. An
                // unknown race gets a new empty set on each call.
                return value;
            }
        }
        /// <summary>
        /// 章节关卡数
        /// </summary>
        private Dictionary<int, int> m_ChapterLevelNum;
        public int GetLevelNum(int chapter)
        {
            if (m_ChapterLevelNum == null)
            {
                int[] array = CommonConfig.MainChapterLevel;
                // Built once from CommonConfig.MainChapterLevel through CommonUtil.Array2Dict.
                m_ChapterLevelNum = CommonUtil.Array2Dict(array);
            }
            return m_ChapterLevelNum.GetValueOrDefault(chapter);
        }
    }

    public static class CommonHelper
    {
        public static CommonExHelper Instance
        {
            get { return SingleComponent<CommonExHelper>.Instance; }
        }
    }
}
