/*
 * Loads every UnlockConfig row once, when the component wakes, into several lookup tables. The
 * main one indexes rows by each of their two condition types, sorted by threshold. CheckUnlock
 * tests one condition against the player's state, and CheckUnlockConfig combines both conditions
 * of a row with AND or OR. HideInReview can veto a feature before any condition is tested.
 * GetUnlockList uses the per-condition-type index to find rows the player now qualifies for but
 * has not yet unlocked, and DoUnlock applies them one at a time. All tables are filled only in
 * Awake, so queries made before it runs see empty tables.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Passes the framework's awake callback on to UnlockHelper.Awake, so that the tables are built
    /// when the component is created.
    /// </summary>
    [ObjectSystem]
    public class UnlockHelperAwakeSystem : AwakeSystem<UnlockHelper>
    {
        public override void Awake(UnlockHelper self)
        {
            self.Awake();
        }
    }
    
    [HideInHierarchy]
    public class UnlockHelper : SingleComponent<UnlockHelper>
    {
        public const string Unlock_BattleLevel = "Unlock_BattleLevel";
        public const string Unlock_BattleLevelAndAdvLevel = "Unlock_BattleLevelAndAdvLevel";
        
        /// <summary>
        /// Holds the Type of each row whose first or second condition is AdventureLv or MapLevel,
        /// in the order the configs are returned.
        /// </summary>
        private List<int> m_SortUnlocks;
        /// <summary>
        /// Keyed by config.Type; Awake uses Add, so two rows with the same Type throw during
        /// loading.
        /// </summary>
        private Dictionary<int, UnlockConfig> m_UnlockConfigs;
        /// <summary>
        /// Keyed by condition type. A row is added under UnlockType and again under UnlockType2. If
        /// both are the same type, the row appears twice in that list.
        /// </summary>
        private Dictionary<int,List<UnlockConfig>> m_UnlockTypeConfigs;
        /// <summary>
        /// Groups every row by PreUnlockType, including rows whose PreUnlockType is zero.
        /// </summary>
        private Dictionary<int,List<UnlockConfig>> m_PreUnlockTypeConfigs;
        /// <summary>
        /// Maps an adventure level to the Id of a ShowUnlock row unlocked at that level. If two
        /// rows share a level, the one loaded later overwrites the earlier one.
        /// </summary>
        private Dictionary<int, int> m_ShowUnlockDict;
        private Dictionary<int, bool> m_IsBuildingDict;
        /// <summary>
        /// Filled only for rows marked IsBuilding, so a lookup for any other Type finds no entry.
        /// </summary>
        private Dictionary<int, bool> m_IsShowDict;
        
        public void Awake()
        {
            m_SortUnlocks = new List<int>();
            m_UnlockConfigs = new Dictionary<int, UnlockConfig>();
            m_UnlockTypeConfigs = new Dictionary<int, List<UnlockConfig>>();
            m_PreUnlockTypeConfigs = new Dictionary<int, List<UnlockConfig>>();
            m_ShowUnlockDict = new Dictionary<int, int>();
            m_IsBuildingDict = new Dictionary<int, bool>();
            m_IsShowDict = new Dictionary<int, bool>();
            
            IConfig[] allConfig = Game.Scene.GetComponent<ConfigComponent>().GetAll(typeof(UnlockConfig));
            for (int i = 0; i < allConfig.Length; i++)
            {
                UnlockConfig config = (UnlockConfig)allConfig[i];
                // Dictionary.Add throws on a duplicate Type, which stops the rest of the loading.
                m_UnlockConfigs.Add(config.Type, config);
                m_IsBuildingDict.Add(config.Type, config.IsBuilding);
                if (config.IsBuilding)
                {
                    m_IsShowDict.Add(config.Type, config.IsShow);
                }
                
                if (!m_PreUnlockTypeConfigs.ContainsKey(config.PreUnlockType))
                {
                    m_PreUnlockTypeConfigs[config.PreUnlockType] = new List<UnlockConfig>();
                }
                
                if (config.ShowUnlock)
                {
                    // When both conditions are AdventureLv, the first condition's value is the one
                    // recorded.
                    if (config.UnlockType == (int)UnlockType.AdventureLv)
                    {
                        m_ShowUnlockDict[config.UnlockValue] = config.Id;
                    }
                    else if (config.UnlockType2 == (int)UnlockType.AdventureLv)
                    {
                        m_ShowUnlockDict[config.UnlockValue2] = config.Id;
                    }
                }
                if ((config.UnlockType == (int)UnlockType.AdventureLv || config.UnlockType == (int)UnlockType.MapLevel 
                                                               || config.UnlockType2 == (int)UnlockType.AdventureLv || config.UnlockType2 == (int)UnlockType.MapLevel))
                {
                    m_SortUnlocks.Add(config.Type);
                }
                
                // Condition types of zero or below are not indexed, so they never trigger
                // GetUnlockList.
                if (config.UnlockType > 0)
                {
                    if (!m_UnlockTypeConfigs.ContainsKey(config.UnlockType))
                    {
                        m_UnlockTypeConfigs[config.UnlockType] = new List<UnlockConfig>();
                    }

                    m_UnlockTypeConfigs[config.UnlockType].Add(config);
                }
                
                if (config.UnlockType2 > 0)
                {
                    if (!m_UnlockTypeConfigs.ContainsKey(config.UnlockType2))
                    {
                        m_UnlockTypeConfigs[config.UnlockType2] = new List<UnlockConfig>();
                    }

                    m_UnlockTypeConfigs[config.UnlockType2].Add(config);
                }
                
                m_PreUnlockTypeConfigs[config.PreUnlockType].Add(config);
            }

            // Sorts each per-type list by a packed 64-bit key. Id is stored in the field that
            // starts at bit 0, and the threshold for this list's type in the field that starts at
            // bit 20. The threshold therefore sits in higher bits and outranks Id, while Id breaks
            // ties.
            foreach (var datas in m_UnlockTypeConfigs)
            {
                SortHelper.SortQ(datas.Value
                    , (v) =>
                    {
                        ulong sortData = 0;
                        SortHelper.SetSortValueBits(ref sortData, 0, 20, v.Id);
                        
                        int verifyValue = v.UnlockValue;
                        // The threshold must match the condition the list is keyed by. A row
                        // listed under its UnlockType2 is ranked by UnlockValue2; when both types
                        // are equal, UnlockValue2 is used.
                        if (v.UnlockType2 == datas.Key)
                        {
                            verifyValue = v.UnlockValue2;
                        }
                        SortHelper.SetSortValueBits(ref sortData, 20, 40, verifyValue);
                        return sortData;
                    });
            }
        }

        /// <summary>
        /// Returns null for an unknown key and logs an error unless showTip is false, so callers
        /// that probe optional kinds should pass false.
        /// </summary>
        public UnlockConfig GetConfig(int key,bool showTip = true)
        {
            if (!m_UnlockConfigs.ContainsKey(key))
            {
                if (showTip)
                {
                    Log.Error($"不包含指定{key}的UnlockConfig配置");
                }
                
                return null;
            }

            return m_UnlockConfigs[key];
        }

        public bool ExistUnlockKind(int key)
        {
            return m_UnlockConfigs.ContainsKey(key);
        }
        
        /// <summary>
        /// The result depends only on eventType: it is true for AssistantChallengeEvent.Flag and
        /// false otherwise.
        /// </summary>
        public bool HideInReview(Player player, AssistantChallengeEvent eventType)
        {
            bool isInReviewHide = player.IsInReviewHide;
            if(eventType == AssistantChallengeEvent.Flag)
                return true;
            return false;
        }

        public bool HideInReview(Player player, int unlockKind)
        {
            return HideInReview(unlockKind, player.IsInReviewHide);
        }

        /// <summary>
        /// Checks run in order. Kind 173 is always hidden. When VER.IsSupportZone is false, kinds
        /// 12, 14, 103, 104 and 128 are hidden. Kinds 135, 174, 73, 117 and 118 are always hidden.
        /// Outside review only kind 86 is hidden; inside review only the listed kinds are. For
        /// example, kind 11 gives false with isInReview false and true with isInReview true, while
        /// kind 86 gives the opposite.
        /// </summary>
        public bool HideInReview(int unlockKind, bool isInReview)
        {
            if (unlockKind == 173)
            {
                return true;
            }
            if (!VER.IsSupportZone)
            {
                switch (unlockKind)
                {
                    case 12:
                    case 14:
                    case 103:
                    case 104:
                    case 128:
                        return true;
                }
            }
            
            if(unlockKind == 135)   // 屏蔽传承功能
                return true;
            
            switch (unlockKind)
            {
                case 135: // 无双决斗
                    return true;
                case 174: // 征服者
                    return true;
            }
         
            switch (unlockKind)
            {
                case 73:  // 战魂
                case 117: // 勇士之门
                case 118: // 图腾
                    return true;
                case 135: // 无双决斗
                case 174: // 征服者
                    return true;
                default:
                    if (!isInReview)
                    {
                        if (unlockKind == 86) // 过审核服要屏蔽老版本的图鉴界面　
                            return true;
                        return false;
                    }
                    switch (unlockKind)
                    {
                        // 问题服
                        case 11: // 圣戒
                        case 16: // 英雄遗物
                        case 30: // 征服
                        case 32: // 占星
                        case 43: // 试炼
                        case 46: // 王座
                        case 47: // 传承
                        case 52: // 魔能物质
                        case 55: // 洗炼
                        case 65: // 阿凯莱斯之塔
                        case 78: // 秘境争夺战
                        case 103:// 神器
                        case 117:// 勇士之门
                        case 128:// 达尔瑞克
                        case 131:// 魔都
                        case 142:// 灵魂契约
                        case 143:// 传送
                        case 153:// 南宫婉
                        case 154:// 机关战棋
                            return true;
                        default:
                            return false;
                    }
            }
        }

        /// <summary>
        /// Convenience overload for callers that do not need the failure message key.
        /// </summary>
        public bool CheckUnlockConfig(Player player, UnlockConfig config)
        {
            string msg = null;
            return CheckUnlockConfig(player, config, ref msg);
        }

        /// <summary>
        /// A hidden kind fails with the message key Unlock_Function. A disabled row fails without
        /// touching msg.
        /// </summary>
        public bool CheckUnlockConfig(Player player, UnlockConfig config, ref string msg)
        {
            if (HideInReview(player, config.Type))
            {
                msg = "Unlock_Function";
                return false;
            }
            
            if (config.Disable)
            {
                return false;
            }

            string msg1 = null;
            string msg2 = null;
            bool ret = CheckUnlock(player, (UnlockType)config.UnlockType, config.UnlockValue, ref msg1);
            
            
            // Both conditions are always evaluated, and the non-short-circuit | and & below also
            // evaluate both.
            bool ret2 = CheckUnlock(player, (UnlockType)config.UnlockType2, config.UnlockValue2, ref msg2);
            // msg gets the first condition's message if that condition failed, otherwise the
            // second's. With IsOr, a row whose first condition fails and second passes still
            // returns true, with msg holding the first message.
            if (!ret)
            {
                msg = msg1;
            }
            else
            {
                msg = msg2;
            }
            
            if (config.IsOr)
            {
                return ret | ret2;
            }
            
            return ret & ret2;
        }

        /// <summary>
        /// Returns true for UnlockType.None. Most cases compare one player statistic with value
        /// using &gt;=. msg is set only on failure and only for some types, so callers must not
        /// rely on it being filled.
        /// </summary>
        public bool CheckUnlock(Player player, UnlockType type, int value, ref string msg, DData db = null)
        {
            if (type == UnlockType.None)
            {
                return true;
            }
            
            bool ret = false;
            switch (type)
            {
                case UnlockType.Gold:
                    ret = player.Profile.Gold >= value;
                    if (!ret)
                    {
                        msg = "NotEnough_Gold";
                    }
                    break;
                case UnlockType.Diamond:
                    ret = player.Profile.Diamond >= value;
                    if (!ret)
                    {
                        msg = "NotEnough_Diamond";
                    }
                    break;
                case UnlockType.Level:
                    ret = player.Level >= value;
                    if (!ret)
                    {
                        msg = "Unlock_NotEnough_CastleLevel";
                    }
                    break;
                case UnlockType.MapLevel:
                    ret = player.TotalCheckLevel >= value;
                    if (!ret)
                    {
                        msg = "Unlock_NotEnough_MapLevel";
                    }
                    break;
                case UnlockType.PassLevel:
                    ret = player.TotalPassLevel >= value;
                    if (!ret)
                    {
                        msg = "Unlock_NotEnough_MapLevel";
                    }
                    break;
                case UnlockType.MapChapter:
                    ret = player.Profile.BattleChapter >= value;
                    break;
                case UnlockType.ArtifactChip:
                    // Needs db with an id field to find the piece item; without db the check fails
                    // with Data_Error.
                    if (db != null)
                    {
                        ret = player.GetItemNum(ItemHelper.GetPieceId(db.QueryInt("id",0))) >= value;
                    }

                    if (!ret)
                    {
                        msg = "Data_Error";
                    }
                    break;
                case UnlockType.LadderGrade:
                    ret = player.LadderInfo.Score >= value;
                    if (!ret)
                    {
                        msg = "Unlock_NotEnough_LadderGrade";
                    }
                    break;
                case UnlockType.GoblinBox:
                    ret = player.IsUnlock(9);
                    break;
                case UnlockType.SlotUnlock:
                    // Value is a 1-based slot number offset onto ids starting at 101; for example,
                    // value 1 checks slot 101 and value 3 checks slot 103.
                    ret = player.IsSlotUnlock(101 + value - 1);
                    break;
                case UnlockType.Tower:
                    ret = player.Profile.TowerLevel >= value;
                    if (!ret)
                    {
                        msg = "Unlock_NotEnough_TowerLevel";
                    }
                    break;
                case UnlockType.AdventureLv:
                    ret = player.Charge.Level >= value;
                    break;
                case UnlockType.ServerDay:
                    ret = player.Daily.ServerDay >= value;
                    break;
                case UnlockType.PictureScore:
                    ret = player.Role.GetPictureScore() >= value;
                    break;
                case UnlockType.HeroQuality:
                    ret = player.GetRecord(RecordType.MaxQuality).IsQualityGreaterOrEqual(value);
                    break;
                case UnlockType.HeroStar:
                    ret = player.GetRecord(RecordType.MaxQuality).IsQualityGreaterOrEqual(value);
                    break;
                case UnlockType.MaxHeroLevel:
                    ret = player.GetRecord(RecordType.MaxLevel) >= value;
                    break;
                case UnlockType.RaceTower:
                    // Passes if any listed race has tower progress plus one of at least value. For
                    // example, progress 4 with value 5 passes. If the race list is empty, the
                    // check fails.
                    for (int i = 0; i < CommonConfig.RaceTowerOpenRaces.Length; i++)
                    {
                        if (player.GetRecord(RecordType.TowerProgress, CommonConfig.RaceTowerOpenRaces[i]) + 1 >= value)
                        {
                            ret = true;
                            break;
                        }
                    }
                    break;
                case UnlockType.LegionBossTimes:
                    ret = player.GetRecord(RecordType.LegionBossChallengeTimes) >= value;
                    break;
                case UnlockType.DiceMapLv:
                    ret = player.DiceMapInfo.Level >= value;
                    break;
                case UnlockType.MaxCollectionStar:
                    // Here value is the record's sub-key, not a threshold; the check passes when
                    // that record is at least 1.
                    ret = player.GetRecord(RecordType.MaxCollectionStar, value) >= 1;
                    break;
                default:
                    // Unlisted types pass, except ints 97 through 99, which fail; for example,
                    // type 98 returns false.
                    ret = (int)type < 97 || (int)type > 99;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Returns null, not an empty list, when nothing new qualifies. Rows already unlocked and
        /// rows marked IsTutorial are skipped. Results follow the threshold-sorted order built in
        /// Awake.
        /// </summary>
        public List<int> GetUnlockList(Player player, int unlockType)
        {
            List<int> list = null;
            List<UnlockConfig> datas;
            if (m_UnlockTypeConfigs != null && m_UnlockTypeConfigs.TryGetValue(unlockType, out datas))
            {
                int len = datas.Count;
                for (int i = 0; i < len; i++)
                {
                    if (player.IsUnlock(datas[i].Type) || datas[i].IsTutorial)
                        continue;

                    bool isUnlock = CheckUnlockConfig(player, datas[i]);
                    if (isUnlock)
                    {
                        if (list == null)
                            list = new List<int>();

                        list.Add(datas[i].Type);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Applies each unlock in turn, awaiting each before starting the next, and returns the
        /// same list, which may be null.
        /// </summary>
        public async ETTask<List<int>> DoUnlock(Player player, int unlockType)
        {
            List<int> list = GetUnlockList(player, unlockType);
            if (list != null)
            {
                int len = list.Count;
                for (int i = 0; i < len; i++)
                {
                    await player.DoUnlock(list[i]);
                }
            }

            return list;
        }
    }
}
