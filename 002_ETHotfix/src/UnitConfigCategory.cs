/*
 * Builds lookup tables over the loaded unit config entries and answers id queries against them.
 * OnInitialized walks every entry in dict once, skips disabled ones, and files each id into
 * monster, boss, hero, job, race, quality and type indexes, plus a model-to-key map. EndInit
 * publishes the instance through the static Instance field. Most query methods read those tables
 * directly, and many return the cached lists themselves, so a caller that edits a result changes
 * the tables. Disable checks combine the entry's own flags with per-player settings from
 * ItemOpenConfigCategory. Part-type lists are also filtered through PartExConfigCategory and a
 * fixed set of retired ids.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class UnitConfigCategory : ACategory<UnitConfig>
	{
        /// <summary>
        /// Assigned only in EndInit, so it stays null until that method has run.
        /// </summary>
        public static UnitConfigCategory Instance;

        /// <summary>
        /// Maps a unit id to itself; the value passes through unchanged.
        /// </summary>
        public static int GetChannelPartId(int unitId)
        {
            return unitId;
        }

        public const int GenerateGuardCount = 40; // 防守数量
        public const int GenerateLeaderCount = 10;
        /// <summary>
        /// GetRobotDisable uses this as an upper bound: any id above it counts as disabled for
        /// robots.
        /// </summary>
        public const int GenerateUnitId = 17034; // 机器人的生成Id

        /// <summary>
        /// Holds PowerSort for map monster ids; when an id repeats, the first value seen is kept.
        /// </summary>
        Dictionary<int, int> m_MonsertPowers; // 怪物战力
        /// <summary>
        /// Keyed by UnitSite; holds only non-boss, non-summon monsters whose site is above zero.
        /// </summary>
        Dictionary<int, List<int>> m_Monsters; // 战场怪物的
        /// <summary>
        /// Keyed by MonsterType; holds only entries with Atlas set.
        /// </summary>
        Dictionary<MonsterType, List<int>> m_SortMonsters; // 守卫塔所有怪物
        /// <summary>
        /// Maps each model to the first enabled dictionary key that uses it.
        /// </summary>
        Dictionary<string, int> m_Model2UnitIds; // 通过预制找配置

        /// <summary>
        /// Boss, wall and totem ids are split between this list and m_FarBoss by their IsClose
        /// flag.
        /// </summary>
        List<int> m_CloseBoss;
        List<int> m_FarBoss;

        List<int> m_Heroes; // 所有英雄
        /// <summary>
        /// Maps each enabled id to its 1-based position in iteration order; GetUnitIndex only tests
        /// whether an id is present.
        /// </summary>
        Dictionary<int, int> m_UnitIndexs; // 英雄开启列表

        Dictionary<UnitJob, List<int>> m_Jobs; // 英雄按职业
        Dictionary<int, List<int>> m_Races; // 获得种族下所有Id
        /// <summary>
        /// Unlike m_Jobs and m_Races, this holds only non-summon heroes.
        /// </summary>
        Dictionary<Quality, List<int>> m_Qualities; // 英雄按品质分
        Dictionary<UnitType, List<int>> m_SortIds; // Id分类
        Dictionary<UnitJob, Dictionary<Quality, List<int>>> m_Job2Ids; // Id分类
        Dictionary<UnitRace, Dictionary<Quality, List<int>>> m_Race2Ids; // Id分类
        /// <summary>
        /// Turret and Armor ids appear here under their own type and again under Part.
        /// </summary>
        Dictionary<UnitType, Dictionary<Quality, List<int>>> m_Type2QualityIds; // Id分类
        Dictionary<UnitType, Dictionary<UnitRace, Dictionary<Quality, List<int>>>> m_Type2Race2QualityIds; // UnitId分类

        /// <summary>
        /// Counts non-summon heroes, so after initialization it equals m_Heroes.Count.
        /// </summary>
        public int MaxHeroCount { get; private set; } // 英雄总数
        /// <summary>
        /// Every collection is recreated before the walk, so each table is rebuilt from empty
        /// containers.
        /// </summary>
        protected override void OnInitialized()
		{
			base.OnInitialized();

            m_CloseBoss = new List<int>();
            m_FarBoss = new List<int>();

            m_Heroes = new List<int>();
            m_UnitIndexs = new Dictionary<int, int>();
            m_MonsertPowers = new Dictionary<int, int>();

            m_SortMonsters = new Dictionary<MonsterType, List<int>>();
            m_Model2UnitIds = new Dictionary<string, int>();
            m_Jobs = new Dictionary<UnitJob, List<int>>();
            m_Races = new Dictionary<int, List<int>>();

            m_Monsters = new Dictionary<int, List<int>>();
            m_SortIds = new Dictionary<UnitType, List<int>>();
            m_Qualities = new Dictionary<Quality, List<int>>();

            m_Job2Ids = new Dictionary<UnitJob, Dictionary<Quality, List<int>>>();
            m_Race2Ids = new Dictionary<UnitRace, Dictionary<Quality, List<int>>>();
            m_Type2QualityIds = new Dictionary<UnitType, Dictionary<Quality, List<int>>>();
            m_Type2Race2QualityIds = new Dictionary<UnitType, Dictionary<UnitRace, Dictionary<Quality, List<int>>>>();

            // Counter for m_UnitIndexs. With entries A enabled, B disabled and C enabled, A gets 1
            // and C gets 2, because disabled entries return before the increment.
            var index = 1;
            dict.Foreach((key, value) =>
            {
                // A disabled entry is left out of every table below, the model map included. A
                // lookup by its model therefore resolves to another enabled entry with that model,
                // or to null.
                if (value.Disable)
                {
                    // 不算入开启进度中
                    return;
                }

                m_UnitIndexs[value.Id] = index++;

                // Only ids below 90001 are considered for the monster tables, and among those only
                // flags, walls and abyss totems.
                if (value.Id < 90001)
                {
                    // 计算地图的怪物战力
                    if (value.UnitType == UnitType.Flag || value.UnitRace == UnitRace.Wall || value.UnitRace == UnitRace.AbyssTotems)
                    {
                        if (value.Atlas)
                        {
                            if (!m_SortMonsters.ContainsKey(value.MonsterType))
                            {
                                m_SortMonsters.Add(value.MonsterType, new List<int>());
                            }

                            m_SortMonsters[value.MonsterType].Add(value.Id);
                        }

                        // Walls and totems always go to a boss list, even when their MonsterType
                        // is not Boss. Other flags go to m_Monsters by site unless they are
                        // summons.
                        if (value.MonsterType == MonsterType.Boss || value.UnitRace == UnitRace.Wall || value.UnitRace == UnitRace.AbyssTotems)
                        {
                            if (value.IsClose)
                            {
                                m_CloseBoss.Add(value.Id);
                            }
                            else
                            {
                                m_FarBoss.Add(value.Id);
                            }
                        }
                        else if (!value.IsSummon)
                        {
                            // A UnitSite of zero or below leaves the monster out of every site
                            // list.
                            if (value.UnitSite > 0)
                            {
                                if (!m_Monsters.ContainsKey(value.UnitSite))
                                {
                                    m_Monsters[value.UnitSite] = new List<int>();
                                }

                                m_Monsters[value.UnitSite].Add(value.Id);
                            }
                        }

                        // The ContainsKey guard keeps Add from throwing and keeps the first
                        // PowerSort seen for an id.
                        if (!m_MonsertPowers.ContainsKey(value.Id))
                        {
                            m_MonsertPowers.Add(value.Id, value.PowerSort);
                        }
                    }
                }

                // Only races ordered before InLifetime in UnitRace enter the grouping tables.
                // Units of other races are reachable only through Get and the model map.
                if (value.UnitRace < UnitRace.InLifetime)
                {
                    // The config stores quality as an int; it is cast once here and reused as a
                    // dictionary key.
                    var quality = (Quality) value.Quality;

                    if (!m_SortIds.ContainsKey(value.UnitType))
                    {
                        m_SortIds.Add(value.UnitType, new List<int>());
                    }

                    if (!m_Race2Ids.ContainsKey(value.UnitRace))
                    {
                        m_Race2Ids.Add(value.UnitRace, new Dictionary<Quality, List<int>>());
                    }

                    if (!m_Race2Ids[value.UnitRace].ContainsKey(quality))
                    {
                        m_Race2Ids[value.UnitRace].Add(quality, new List<int>());
                    }

                    if (!m_Job2Ids.ContainsKey(value.UnitJob))
                    {
                        m_Job2Ids.Add(value.UnitJob, new Dictionary<Quality, List<int>>());
                    }

                    if (!m_Job2Ids[value.UnitJob].ContainsKey(quality))
                    {
                        m_Job2Ids[value.UnitJob].Add(quality, new List<int>());
                    }

                    if (!m_Jobs.ContainsKey(value.UnitJob))
                    {
                        m_Jobs.Add(value.UnitJob, new List<int>());
                    }

                    if (!m_Races.ContainsKey((int) value.UnitRace))
                    {
                        m_Races.Add((int) value.UnitRace, new List<int>());
                    }

                    if (!m_Qualities.ContainsKey((Quality) value.Quality))
                    {
                        m_Qualities.Add((Quality) value.Quality, new List<int>());
                    }

                    // These five tables receive every qualifying id, heroes and non-heroes alike.
                    m_Jobs[value.UnitJob].Add(value.Id);
                    m_Races[(int) value.UnitRace].Add(value.Id);
                    m_SortIds[value.UnitType].Add(value.Id);
                    m_Job2Ids[value.UnitJob][quality].Add(value.Id);
                    m_Race2Ids[value.UnitRace][quality].Add(value.Id);

                    // Summoned heroes are counted in the job and race tables above, but not as
                    // heroes or in m_Qualities.
                    if (value.IsHero && !value.IsSummon)
                    {
                        MaxHeroCount++;
                        m_Heroes.Add(value.Id);
                        m_Qualities[(Quality) value.Quality].Add(value.Id);
                    }

                    // 子单位
                    if (value.IsHero || value.IsComponent)
                    {
                        if (!m_Type2QualityIds.ContainsKey(value.UnitType))
                        {
                            m_Type2QualityIds.Add(value.UnitType, new Dictionary<Quality, List<int>>());
                        }

                        if (!m_Type2QualityIds[value.UnitType].ContainsKey(quality))
                        {
                            m_Type2QualityIds[value.UnitType].Add(quality, new List<int>());
                        }


                        m_Type2QualityIds[value.UnitType][quality].Add(value.Id);
                        // Turret and Armor ids are filed a second time under Part, so one Part
                        // query returns both kinds once FilterPartIdsForChannel has trimmed them.
                        if (value.UnitType == UnitType.Turret || value.UnitType == UnitType.Armor)
                        {
                            if (!m_Type2QualityIds.ContainsKey(UnitType.Part))
                            {
                                m_Type2QualityIds.Add(UnitType.Part, new Dictionary<Quality, List<int>>());
                            }

                            if (!m_Type2QualityIds[UnitType.Part].ContainsKey(quality))
                            {
                                m_Type2QualityIds[UnitType.Part].Add(quality, new List<int>());
                            }

                            m_Type2QualityIds[UnitType.Part][quality].Add(value.Id);
                        }

                        // This type, race and quality tree serves the race-aware GetUnitIdList
                        // overload.
                        if (!m_Type2Race2QualityIds.ContainsKey(value.UnitType))
                        {
                            m_Type2Race2QualityIds.Add(value.UnitType, new Dictionary<UnitRace, Dictionary<Quality, List<int>>>());
                        }

                        if (!m_Type2Race2QualityIds[value.UnitType].ContainsKey(value.UnitRace))
                        {
                            m_Type2Race2QualityIds[value.UnitType].Add(value.UnitRace, new Dictionary<Quality, List<int>>());
                        }

                        if (!m_Type2Race2QualityIds[value.UnitType][value.UnitRace].ContainsKey(quality))
                        {
                            m_Type2Race2QualityIds[value.UnitType][value.UnitRace].Add(quality, new List<int>());
                        }

                        m_Type2Race2QualityIds[value.UnitType][value.UnitRace][quality].Add(value.Id);
                    }
                }

                // The dictionary key is stored, not value.Id. The first enabled entry with a given
                // model wins, and later entries with the same model are ignored.
                if (!m_Model2UnitIds.ContainsKey(value.Model))
                {
                    m_Model2UnitIds[value.Model] = key;
                }
            });
		}

        #region 开启条件

        /// <summary>
        /// Returns the id itself for any enabled id and 0 for disabled or unknown ids; the stored
        /// position is not returned. For example, an enabled id 1001 gives 1001.
        /// </summary>
        public int GetUnitIndex(int unitId)
        {
            if (m_UnitIndexs.TryGetValue(unitId, out var value))
            {
                return unitId; // 取消 index
            }

            return 0;
        }

        #endregion

        #region 获得指定类型Id

        /// <summary>
        /// Resolves through the model map and then Get. It returns null for an unknown model, for
        /// the model of a disabled entry, or while the map is still unset.
        /// </summary>
        public UnitConfig GetByModel(string model)
        {
            if (m_Model2UnitIds != null && m_Model2UnitIds.TryGetValue(model, out var unitId))
            {
                return Get(unitId);
            }

            return null;
        }

        /// <summary>
        /// Returns 0 when no entry exists for the key.
        /// </summary>
        public int GetUnitQuality(int key)
        {
            var unitConfig = Get(key);
            if (unitConfig != null)
            {
                return unitConfig.Quality;
            }

            return 0;
        }

        /// <summary>
        /// Returns the cached list, not a copy, so editing it changes what later callers see.
        /// </summary>
        public List<int> GetAllHero()
        {
            return m_Heroes;
        }

        /// <summary>
        /// With isNew set, builds a new list of enabled ids in reverse order, and returns null
        /// rather than an empty list when none pass; for example, [1,2,3] all enabled yields
        /// [3,2,1]. Without isNew, removes disabled ids from the caller's list in place and returns
        /// that same list.
        /// </summary>
        public List<int> FilterUnits(List<int> list, bool isNew, Player player)
        {
            if (list == null) return null;

            List<int> result = isNew ? null : list;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                int value = list[i];
                bool disable = IsUnitDisable(value, player);
                if (isNew)
                {
                    if (!disable)
                    {
                        if (result == null)
                        {
                            result = new List<int>();
                        }
                        result.Add(value);
                    }
                }
                else
                {
                    if (disable)
                    {
                        // Remove deletes the first equal value; with duplicate ids, each visit
                        // still removes one disabled copy.
                        result.Remove(value);
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// An id counts as disabled when it has no entry, when Disable is set, or when
        /// IsTimeDisable reports true. Only if all of these pass is the per-player HideInReview
        /// check made.
        /// </summary>
        public bool IsUnitDisable(int unitId, Player player = null)
        {
            var unitConfig = Get(unitId);
            var result = unitConfig == null || unitConfig.Disable || unitConfig.IsTimeDisable();
            if (!result)
            {
                result = HideInReview(unitId, player);
            }
            return result;
        }

        /// <summary>
        /// Returns true only when a player is given, that player has IsInReviewHide set, and either
        /// the entry is missing or ItemOpenConfigCategory.IsEnable returns false for the id. A null
        /// player always yields false.
        /// </summary>
        private bool HideInReview(int unitId, Player player)
        {
            if (player!=null && player.IsInReviewHide)
            {
                var unitConfig = Get(unitId);
                if (unitConfig == null || !ItemOpenConfigCategory.Instance.IsEnable(unitId, false))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Indexes the table directly, so a MonsterType with no Atlas entry throws
        /// KeyNotFoundException. On success it returns the cached list.
        /// </summary>
        public List<int> GetMonsters(MonsterType monsterType)
        {
            return m_SortMonsters[monsterType];
        }

        /// <summary>
        /// Falls back to UnitRace.None when no entry exists.
        /// </summary>
        public UnitRace GetUnitRace(int key)
        {
            UnitConfig unitConfig = Get(key);
            if (unitConfig != null)
            {
                return unitConfig.UnitRace;
            }

            return UnitRace.None;
        }

        /// <summary>
        /// Falls back to UnitType.Flag when no entry exists, so callers cannot tell a missing id
        /// from a real flag.
        /// </summary>
        public UnitType GetUnitType(int key)
        {
            UnitConfig unitConfig = Get(key);
            if (unitConfig != null)
            {
                return unitConfig.UnitType;
            }

            return UnitType.Flag;
        }

        /// <summary>
        /// Asks for a copy (isNewList true) before CheckUnitList prunes it in place, so the cached
        /// quality table stays intact.
        /// </summary>
        public List<int> GetCheckUnitIdList(UnitType unitType, Quality quality, UnitCheckType checkType = UnitCheckType.Disable)
        {
            List<int> result = GetUnitIdList(unitType, quality, true);

            CheckUnitList(result, checkType);

            return result;
        }
        public List<int> GetCheckUnitIdList(UnitType unitType, UnitCheckType checkType = UnitCheckType.Disable)
        {
            // The list is copied here, so pruning it leaves m_SortIds unchanged.
            List<int> result = new List<int>(GetUnitIdList(unitType));

            CheckUnitList(result, checkType);

            return result;
        }

        /// <summary>
        /// Prunes the given list in place and returns it. Disable mode calls IsUnitDisable without
        /// a player, so the IsInReviewHide check never applies here. Robot mode calls
        /// GetRobotDisable. Any other check type removes nothing.
        /// </summary>
        public List<int> CheckUnitList(List<int> list, UnitCheckType checkType)
        {
            if (list == null)
            {
                return null;
            }

            // The loop runs backward so that RemoveAt does not shift indexes still to be visited.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                int unitId = list[i];
                bool isRemove = false;

                switch (checkType)
                {
                    case UnitCheckType.Disable:
                        isRemove = IsUnitDisable(unitId);
                        break;
                    case UnitCheckType.Robot:
                        isRemove = GetRobotDisable(unitId);
                        break;
                }

                if (isRemove)
                {
                    list.RemoveAt(i);
                }
            }

            return list;
        }

        public List<int> GetUnitIdList(UnitType unitType)
        {
            if (!m_SortIds.TryGetValue(unitType, out var list))
            {
                list = null;
                m_SortIds[unitType] = list;
            }

            // No copy is requested, so for non-part types the cached per-type list itself is
            // returned.
            return FilterPartIdsForChannel(unitType, list, false);
        }

        /// <summary>
        /// Hero is a composite type: the Guard and Charger lists for the quality are joined into a
        /// new list, and isNewList is not passed on because the result is already fresh. For other
        /// types the cached list is returned unless isNewList is set or the type is a part type. A
        /// missing type or quality yields a new empty list.
        /// </summary>
        public List<int> GetUnitIdList(UnitType unitType, Quality quality, bool isNewList = false)
        {
            if (unitType == UnitType.Hero)
            {
                List<int> temp = new List<int>();
                temp.AddRange(GetUnitIdList(UnitType.Guard, quality, false));
                temp.AddRange(GetUnitIdList(UnitType.Charger, quality, false));
                return temp;
            }

            if (m_Type2QualityIds.ContainsKey(unitType) && m_Type2QualityIds[unitType].ContainsKey(quality))
            {
                return FilterPartIdsForChannel(unitType, m_Type2QualityIds[unitType][quality], isNewList);
            }

            return new List<int>();
        }

        /// <summary>
        /// Merges every quality bucket of the type except the given quality into a new list, then
        /// applies the part filter.
        /// </summary>
        public List<int> GetExcludeQualityUnitIdList(UnitType unitType, Quality quality)
        {
            List<int> units = new List<int>();
            if (m_Type2QualityIds.ContainsKey(unitType))
            {
                m_Type2QualityIds[unitType].Foreach((key, value) =>
                {
                    if (key == quality) return;

                    units.AddRange(value);
                });
            }

            return FilterPartIdsForChannel(unitType, units, false);
        }

        /// <summary>
        /// A race of None falls back to the quality-only lookup and always returns a copy, whatever
        /// isNewList says. Hero again joins the Guard and Charger results.
        /// </summary>
        public List<int> GetUnitIdList(UnitType unitType, UnitRace unitRace, Quality quality, bool isNewList = false)
        {
            if (unitRace == UnitRace.None)
            {
                return GetUnitIdList(unitType, quality, true);
            }

            if (unitType == UnitType.Hero)
            {
                List<int> temp = new List<int>();
                temp.AddRange(GetUnitIdList(UnitType.Guard, unitRace, quality, false));
                temp.AddRange(GetUnitIdList(UnitType.Charger, unitRace, quality, false));
                return temp;
            }

            if (m_Type2Race2QualityIds.ContainsKey(unitType)
                && m_Type2Race2QualityIds[unitType].ContainsKey(unitRace)
                && m_Type2Race2QualityIds[unitType][unitRace].ContainsKey(quality))
            {
                return FilterPartIdsForChannel(unitType, m_Type2Race2QualityIds[unitType][unitRace][quality], isNewList);
            }

            return new List<int>();
        }

        /// <summary>
        /// These fixed ids are dropped from every part-type list by FilterPartIdsForChannel.
        /// </summary>
        public static bool IsDeprecatedPartId(int unitId)
        {
            switch (unitId)
            {
                case 96005:
                case 96008:
                case 96009:
                case 97003:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Non-part types pass through as the same list, or as a copy when forceCopy is set, and
        /// null stays null. Part types (Part itself, or any type for which IsPart holds) always
        /// come back as a new list, without the retired ids and without ids for which
        /// PartExConfigCategory.IsPartExId is true. For example, a Part list [96005, 96010] becomes
        /// [96010] unless 96010 is one of those ids.
        /// </summary>
        private List<int> FilterPartIdsForChannel(UnitType unitType, List<int> unitIds, bool forceCopy)
        {
            if (unitIds == null || (unitType != UnitType.Part && !unitType.IsPart()))
            {
                if (!forceCopy || unitIds == null) return unitIds;
                return new List<int>(unitIds);
            }

            List<int> result = new List<int>();
            foreach (int unitId in unitIds)
            {
                if (IsDeprecatedPartId(unitId)) continue;
                if (PartExConfigCategory.Instance.IsPartExId(unitId)) continue;
                result.Add(unitId);
            }
            return result;
        }

        /// <summary>
        /// Keeps ids whose ExQuality differs from exQuality. With exclude set, ids that
        /// IsUnitDisable reports as disabled for this player are dropped as well.
        /// </summary>
        public List<int> GetUnitIdList(Player player, UnitType unitType, Quality quality, ExQuality exQuality, bool exclude = true)
        {
            var ids = GetUnitIdList(unitType, quality, true);
            var result = new List<int>();
            for (int i = 0; i < ids.Count; i++)
            {
                var id = ids[i];
                var config = Get(id);
                if (config.ExQuality != exQuality)
                {
                    if (!exclude)
                    {
                        result.Add(id);
                    }
                    else
                    {
                        bool isConfigDisable = IsUnitDisable(id, player);
                        if (!isConfigDisable)
                        {
                            result.Add(id);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the opposite test: keeps only ids whose ExQuality equals exQuality, then applies
        /// the same exclude rule.
        /// </summary>
        public List<int> GetUnitIdListByExQuality(Player player, UnitType unitType, UnitRace race, Quality quality, ExQuality exQuality, bool exclude = true)
        {
            var ids = GetUnitIdList(unitType, race, quality, true);
            var result = new List<int>();
            for (int i = 0; i < ids.Count; i++)
            {
                var id = ids[i];
                var config = Get(id);
                if (config.ExQuality == exQuality)
                {
                    if (!exclude)
                    {
                        result.Add(id);
                    }
                    else
                    {
                        bool isConfigDisable = IsUnitDisable(id, player);
                        if (!isConfigDisable)
                        {
                            result.Add(id);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the cached bucket when both race and quality match, and otherwise a new empty
        /// list.
        /// </summary>
        public List<int> GetUnitList(UnitRace race, Quality quality)
        {
            List<int> result = new List<int>();
            if (m_Race2Ids.ContainsKey(race) && m_Race2Ids[race].ContainsKey(quality))
            {
                result = m_Race2Ids[race][quality];
            }

            return result;
        }

        /// <summary>
        /// Same pattern as the race overload, but reads the job-by-quality table.
        /// </summary>
        public List<int> GetUnitList(UnitJob job, Quality quality)
        {
            List<int> result = new List<int>();
            if (m_Job2Ids.ContainsKey(job) && m_Job2Ids[job].ContainsKey(quality))
            {
                result = m_Job2Ids[job][quality];
            }

            return result;
        }

        /// <summary>
        /// Merges the quality bucket of every job except the given one and UnitJob.None into a new
        /// list.
        /// </summary>
        public List<int> GetExcludeJobUnitList(Quality quality, UnitJob job)
        {
            List<int> units = new List<int>();
            m_Job2Ids.Foreach((key, value) =>
            {
                if (key == job || key == UnitJob.None) return;

                if (value.ContainsKey(quality))
                {
                    units.AddRange(value[quality]);
                }
            });
            return units;
        }

        /// <summary>
        /// Only non-summon heroes are in m_Qualities, so other units never appear in this result.
        /// </summary>
        public List<int> GetUnitList(Quality quality)
        {
            if (m_Qualities.ContainsKey(quality))
            {
                return m_Qualities[quality];
            }

            return new List<int>();
        }

        public List<int> GetUnitList(UnitJob job)
        {
            if (m_Jobs.ContainsKey(job))
            {
                return m_Jobs[job];
            }

            return new List<int>();
        }

        /// <summary>
        /// The race is taken as an int, which matches the int cast used as the key in
        /// OnInitialized.
        /// </summary>
        public List<int> GetUnitListByRace(int race)
        {
            if (m_Races.ContainsKey(race))
            {
                return m_Races[race];
            }

            return new List<int>();
        }

        /// <summary>
        /// Returns the live nested table, Part entries included, with no part filtering or copying.
        /// </summary>
        public Dictionary<UnitType, Dictionary<Quality, List<int>>> GetUnitIdQualityLists()
        {
            return m_Type2QualityIds;
        }

        /// <summary>
        /// Returns a new dictionary whose lists are copies, so callers can edit it without touching
        /// m_SortIds.
        /// </summary>
        public Dictionary<UnitType, List<int>> GetAllSorIds()
        {
            Dictionary<UnitType, List<int>> result = new Dictionary<UnitType, List<int>>();
            var enumerator = m_SortIds.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var kv = enumerator.Current;
                if (!result.ContainsKey(kv.Key))
                {
                    List<int> values = new List<int>();
                    var enumerator2 = kv.Value.GetEnumerator();
                    while (enumerator2.MoveNext())
                    {
                        int value = enumerator2.Current;
                        values.Add(value);
                    }

                    result.Add(kv.Key, values);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the cached list for the site, or a new empty list when no monster was filed
        /// under it.
        /// </summary>
        public List<int> GetMonsters(int site)
        {
            if (m_Monsters.ContainsKey(site))
            {
                return m_Monsters[site];
            }

            return new List<int>();
        }

        /// <summary>
        /// Returns the cached list; GetFarBoss behaves the same way for the other half of the
        /// split.
        /// </summary>
        public List<int> GetCloseBoss()
        {
            return m_CloseBoss;
        }

        public List<int> GetFarBoss()
        {
            return m_FarBoss;
        }

        /// <summary>
        /// Returns 0 for ids that were never filed as map monsters.
        /// </summary>
        public int GetMonsterSort(int unitId)
        {
            if (m_MonsertPowers.ContainsKey(unitId))
            {
                return m_MonsertPowers[unitId];
            }

            return 0;
        }

        /// <summary>
        /// Ids above GenerateUnitId are rejected before any lookup: 17035 returns true, while 17034
        /// goes on to the config checks. The OtherWorld race is excluded here as well, which
        /// IsUnitDisable does not do.
        /// </summary>
        public bool GetRobotDisable(int unitId)
        {
            if (unitId > UnitConfigCategory.GenerateUnitId)
            {
                return true;
            }

            var unitConfig = Get(unitId);
            if (unitConfig == null || unitConfig.Disable || unitConfig.UnitRace == UnitRace.OtherWorld ||
                unitConfig.IsTimeDisable())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns an icon key as a string. Missing entries, and units that are neither part-like
        /// nor Single, give the unit id. Part-like and Single units give Model, or, from quality 41
        /// up, the PartNewIcon value in Other when that value is positive. For example, quality 41
        /// with PartNewIcon 0 still gives Model.
        /// </summary>
        public string GetIcon(int unitId, int quality = 0, int growUnitId = 0)
        {
            UnitConfig unitConfig = Get(unitId);
            if (unitConfig == null)
            {
                return unitId.ToString();
            }

            if (unitConfig.UnitType.IsPart() || unitConfig.UnitType == UnitType.Single)
            {
                if (quality >= 41)
                {
                    var iconId = unitConfig.Other.QueryInt("PartNewIcon", 0);
                    return iconId <= 0 ? unitConfig.Model : iconId.ToString();
                }

                return unitConfig.Model;
            }

            return unitId.ToString();
        }

        #endregion

        #region 统计接口

        public static UnitConfig AnalyticsConfig(int id)
        {
            return null;
        }

        /// <summary>
        /// The null-conditional chain turns a missing config into false.
        /// </summary>
        public static bool AnalyticsIsHero(int id)
        {
            var config = AnalyticsConfig(id);
            return config?.IsHero ?? false;
        }

        #endregion

        public override Type ConfigType
        {
            get
            {
                return typeof(UnitConfig);
            }
        }

        public override string ConfigFile
        {
            get
            {
                return "Unit/UnitConfig";
            }
        }

        /// <summary>
        /// Assigns the static Instance only after base.EndInit has run, so code that reads
        /// UnitConfigCategory.Instance gets this category once initialization has completed.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
