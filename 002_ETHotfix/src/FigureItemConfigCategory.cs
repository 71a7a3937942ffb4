/*
 * Holds every FigureItemConfig row and builds lookup indices keyed mostly by ChildType in
 * OnInitialized. The indices are the highest id per type, the ids per type, the distinct unlock
 * values per unlock type, and, for ChildType 1, a unit-to-icon map and a list of rows without a
 * unit. The query methods read these indices and filter them per player or legion through
 * ItemOpenConfigCategory, UnitDressConfigCategory and UnitConfigCategory. Instance is set in
 * EndInit, and Validate logs each hero that has no icon row.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ETModel.ConfigAttribute(-1073741568)]
    public class FigureItemConfigCategory : ETModel.ACategory<FigureItemConfig>
    {
        public const float s_OutlineDistance = 1.5f;
        public const int GenerateIconCount = 44;  // 静帧头像数量
        public const int GenerateFrameCount = 5;  // 动帧头像数量
        public const string UIAppellationText = "UIAppellationText";

        /// <summary>
        /// Maps each ChildType to the highest row Id seen for it.
        /// </summary>
        protected System.Collections.Generic.Dictionary<int, int> m_MaxDict;
        /// <summary>
        /// Maps a UnitId to the first ChildType-1 row visited that names that unit.
        /// </summary>
        protected System.Collections.Generic.Dictionary<int, int> m_Unit2Icon;
        /// <summary>
        /// Maps each ChildType to the ids of all its rows, including disabled ones.
        /// </summary>
        protected System.Collections.Generic.Dictionary<int, List<int>> m_Groups;
        /// <summary>
        /// Maps each UnlockType other than None to its distinct UnlockValues.
        /// </summary>
        protected System.Collections.Generic.Dictionary<int, List<int>> m_UnlockGroups;
        /// <summary>
        /// Holds the ids of ChildType-1 rows whose UnitId is 0.
        /// </summary>
        protected List<int> m_PlayerImage;

        /// <summary>
        /// Stays null until EndInit runs. Unlike ExtAttrConfigCategory, this getter performs no
        /// Initialize call.
        /// </summary>
        public static FigureItemConfigCategory Instance;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            m_MaxDict = new System.Collections.Generic.Dictionary<int, int>();
            m_Unit2Icon = new System.Collections.Generic.Dictionary<int, int>();
            m_Groups = new System.Collections.Generic.Dictionary<int, List<int>>();
            m_UnlockGroups = new Dictionary<int, List<int>>();
            m_PlayerImage = new List<int>();

            foreach (var iter in dict.Values)
            {
                var itemType = iter.ChildType;
                // Keeps a running maximum per type. Example: ids 30001 and 30005 under type 1
                // leave 30005.
                int maxId = m_MaxDict.GetValue(itemType);
                if (maxId < iter.Id)
                    m_MaxDict[itemType] = iter.Id;

                // Files the id under its ChildType; GetGroup later walks these per-type lists.
                m_Groups.Add(itemType, iter.Id);
                if (iter.UnlockType != FigureUnlock.None)
                {
                    if (!m_UnlockGroups.TryGetValue(iter.UnlockType, out var list))
                    {
                        list = new List<int>();
                        m_UnlockGroups.Add(iter.UnlockType, list);
                    }
                    // Duplicates are dropped. Example: three LegionLevel rows with values 2, 2 and
                    // 5 give [2, 5].
                    if (!list.Contains(iter.UnlockValue))
                        list.Add(iter.UnlockValue);
                }

                // Only ChildType 1 feeds the icon indices. For a unit with several rows, which one
                // is kept depends on the order dict.Values yields them.
                if (itemType == 1)
                {
                    if (iter.UnitId == 0)
                        m_PlayerImage.Add(iter.Id);
                    else if (!m_Unit2Icon.ContainsKey(iter.UnitId))
                        m_Unit2Icon[iter.UnitId] = iter.Id;
                }
            }
        }

        /// <summary>
        /// Walks every hero from UnitConfigCategory and logs an error for each one without a
        /// ChildType-1 row. Nothing is thrown, so loading goes on.
        /// </summary>
        public override void Validate()
        {
            var heroIds = UnitConfigCategory.Instance.GetAllHero();
            foreach (var id in heroIds)
            {
                if (!m_Unit2Icon.ContainsKey(id))
                {
                    var unitConfig = UnitConfigCategory.Instance.Get(id);
                    ETModel.Log.Error(new NotImplementedException($"{unitConfig.Id}/{unitConfig.Name}未在{nameof(FigureItemConfig)}配置头像。"));
                }
            }
        }

        /// <summary>
        /// Looks up the icon row id recorded for this unit in the unit-to-icon map.
        /// </summary>
        public int GetUnitIcon(int unitId)
        {
            return m_Unit2Icon.GetValue(unitId);
        }

        /// <summary>
        /// A class id of 0 is read as InitIcon. A missing row, or a UnitId of 0 or less, gives 0.
        /// Otherwise the dress config's UnitID is returned, or UnitId if there is no dress config,
        /// matching FigureItemConfig.GetLinkUnitId.
        /// </summary>
        public int GetUnitId(int classId)
        {
            if (classId == 0)
                classId = FigureItemConfig.InitIcon;
            var config = Get(classId);
            if (config != null && config.UnitId > 0)
            {
                var unitDressConfig = UnitDressConfigCategory.Instance.Get(config.UnitId);
                if (unitDressConfig != null)
                    return unitDressConfig.UnitID;
                return config.UnitId;
            }
            return 0;
        }

        /// <summary>
        /// Differs from GetUnitId in two ways: it returns the dress config's own Id instead of its
        /// UnitID, and for a row with UnitId 0 it returns Icon. Example: a row with UnitId 0 and
        /// Icon 40 gives 40 here, where GetUnitId gives 0. A negative UnitId gives 0 in both.
        /// </summary>
        public int GetUnitIdOrDress(int classId)
        {
            if (classId == 0)
                classId = FigureItemConfig.InitIcon;
            var config = Get(classId);
            if (config != null && config.UnitId > 0)
            {
                var unitDressConfig = UnitDressConfigCategory.Instance.Get(config.UnitId);
                if (unitDressConfig != null)
                    return unitDressConfig.Id;
                return config.UnitId;
            }
            else if (config != null && config.UnitId == 0)
            {
                return config.Icon;
            }
            return 0;
        }

        public int GetMaxId(int type)
        {
            return m_MaxDict.GetValue(type);
        }

        /// <summary>
        /// Returns the stored list unfiltered, with disabled rows included. Callers that change it
        /// change the index.
        /// </summary>
        public List<int> GetGroup(int type)
        {
            return m_Groups.Get(type);
        }

        /// <summary>
        /// Appends the ids to show for a type onto result, which is not cleared first. Disabled
        /// rows are always dropped. Each branch then adds its own rules: open-state and unit checks
        /// for type 1, the legion unlock rule for type 4, and ownership of old items for types 6
        /// and 2.
        /// </summary>
        public void GetGroup(int type, List<int> result, ETModel.Player player, ETModel.Legion legion = null)
        {
            switch (type)
            {
                case 1: // 人物形象
                    {
                        var all = m_Groups.Get(type);
                        foreach (var id in all)
                        {
                            var config = Get(id);
                            if (!config.Disable)
                            {
                                // The open check's second argument is derived from the unit this
                                // row links to.
                                if (!ItemOpenConfigCategory.Instance.IsEnable(config.Id, ItemOpenSwitch.IgnoreOpenTimeForUnit(config.GetLinkUnitId())))
                                    continue;
                                if (config.UnitId > 0)
                                {
                                    int unitId = config.UnitId;
                                    var unitDressConfig = UnitDressConfigCategory.Instance.Get(unitId);
                                    if (unitDressConfig != null)
                                    {
                                        // The review-hide skip applies only to rows whose unit has
                                        // a dress config; plain unit rows go straight to the
                                        // disable check.
                                        if (player.IsInReviewHide)
                                            continue;
                                        // For a dress, the disable check then uses the unit that
                                        // the dress links to.
                                        unitId = unitDressConfig.UnitID;
                                    }
                                    if (UnitConfigCategory.Instance.IsUnitDisable(unitId, player))
                                        continue;
                                }
                                result.Add(id);
                            }
                        }
                    }
                    break;
                case 4: // 军团形象
                    {
                        var all = m_Groups.Get(type);
                        foreach (var id in all)
                        {
                            var config = Get(id);
                            // IsUnlock reads legion for LegionLevel and LegionBonus rows, so the
                            // default null legion is only usable when no row of this type has
                            // those rules.
                            if (!config.Disable && config.IsUnlock(legion))
                                result.Add(id);
                        }
                    }
                    break;
                case 6: // 勇士称号
                    {
                        var all = m_Groups.Get(type);
                        foreach (var id in all)
                        {
                            var config = Get(id);
                            if (!config.Disable && ItemOpenConfigCategory.Instance.IsEnable(config.Id, false))
                            {
                                // Rows marked IsOld stay hidden unless the player already has an
                                // entry for that id.
                                if (!config.IsOld || player.Appellation.GetEns(config.Id) != null)
                                    result.Add(id);
                            }
                        }
                    }
                    break;
                case 2: // 头像框
                    {
                        var all = m_Groups.Get(type);
                        foreach (var id in all)
                        {
                            var config = Get(id);
                            if (!config.Disable && ItemOpenConfigCategory.Instance.IsEnable(config.Id, false))
                            {
                                // Old frames are listed only if the player's profile already holds
                                // them.
                                if (!config.IsOld || player.Profile.HasHeadFrame(config.Id))
                                    result.Add(id);
                            }
                        }
                    }
                    break;
                default:
                    {
                        var all = m_Groups.Get(type);
                        foreach (var id in all)
                        {
                            var config = Get(id);
                            if (!config.Disable && ItemOpenConfigCategory.Instance.IsEnable(config.Id, false))
                                result.Add(id);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the distinct UnlockValues gathered for an unlock type.
        /// </summary>
        public List<int> GetUnlockGroup(int type)
        {
            return m_UnlockGroups.Get(type);
        }

        /// <summary>
        /// Builds a new list on each call, holding the rows without a unit that the player's
        /// profile has as a head icon.
        /// </summary>
        public List<int> GetPlayerImage(ETModel.Player player)
        {
            var result = new List<int>();
            foreach (var id in m_PlayerImage)
            {
                if (player.Profile.HasHeadIcon(id))
                    result.Add(id);
            }
            return result;
        }

        public override System.Type ConfigType => typeof(FigureItemConfig);

        public override string ConfigFile => "FigureItemConfig";

        public override void EndInit()
        {
            base.EndInit();
            // Published only after the base EndInit finishes.
            Instance = this;
        }
    }
}
