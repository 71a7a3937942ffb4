/*
 * Extension methods over a UnitContainer that query its units and keep two indexes on it up to
 * date: ID2List maps a UnitId to the IIDs of its units, and Quality2List maps a quality to IIDs.
 * Bind routes each add or remove to OnAdd or OnRemove, which update ID2List, HeroCount and the
 * quality buckets. BeforeEnsRefresh and AfterEnsRefresh move a unit between quality buckets around
 * an incremental quality change, so they must run in that order. Most queries scan Values and
 * filter by config, quality, lock or team state. The resonance helpers build (UnitId, star) pairs
 * and hand them to ResonanceLevelRule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public static class UnitContainerExtension
    {
        /// <summary>
        /// Runs Bind on the container before DoAwake.
        /// </summary>
        public static void Awake(this UnitContainer self)
        {
            self.Bind();
            self.DoAwake();
        }

        #region 使用接口

        /// <summary>
        ///     根据类型ID获取所有偶
        /// </summary>
        /// <param name="self"></param>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public static List<long> GetUnitList(this UnitContainer self, int unitId)
        {
            // Returns the container's own list, not a copy, so callers that change it change the
            // index; an unknown UnitId gives null, not an empty list.
            if (self.ID2List.TryGetValue(unitId, out var list)) return list;
            return null;
        }

        /// <summary>
        ///     获取指定偶总数
        /// </summary>
        /// <param name="self"></param>
        /// <param name="classId"></param>
        /// <returns></returns>
        public static int GetCount(this UnitContainer self, int classId)
        {
            // A UnitId with no entry counts as 0, so callers need no null check here.
            if (self.ID2List.TryGetValue(classId, out var list))
                return list.Count;

            return 0;
        }

        /// <summary>
        ///     判断是否存在指定偶
        /// </summary>
        /// <param name="self"></param>
        /// <param name="classId"></param>
        /// <returns></returns>
        public static bool HasUnit(this UnitContainer self, int classId)
        {
            // Needs both an entry and at least one IID, so an entry whose list was emptied
            // elsewhere still reads as absent.
            return self.ID2List.TryGetValue(classId, out var list) && list.Count > 0;
        }

        /// <summary>
        ///     获取偶
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static Dictionary<int, List<long>> GetAllUnitsByClassId(this UnitContainer self)
        {
            // Hands out the live ID2List dictionary, so any change a caller makes alters the
            // container's index directly.
            return self.ID2List;
        }

        /// <summary>
        ///     获取指定类型的偶
        /// </summary>
        /// <param name="self"></param>
        /// <param name="unitType"></param>
        /// <param name="removeInTeam">过滤上阵的偶</param>
        /// <returns></returns>
        public static List<long> GetUnitsByUnitType(this UnitContainer self, UnitType unitType,
            bool removeInTeam = false)
        {
            // Tests type membership against the config's UnitType with Is. With removeInTeam set,
            // units for which IsInTeam is true are left out.
            var result = new List<long>();
            foreach (UnitEns ens in self.Values)
            {
                if (unitType.Is(ens.Config().UnitType))
                {
                    if (removeInTeam && ens.IsInTeam()) continue;
                    result.Add(ens.IID);
                }
            }

            return result;
        }

        /// <summary>
        /// </summary>
        /// <param name="self"></param>
        /// <param name="unitType"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        public static List<long> GetUnitsByUnitType(this UnitContainer self, UnitType unitType, Func<UnitEns, bool> selector)
        {
            // The type test runs first, so the selector only sees units of the requested type.
            var result = new List<long>();
            foreach (UnitEns ens in self.Values)
            {
                if (!unitType.Is(ens.Config().UnitType)) continue;
                if (selector(ens)) result.Add(ens.IID);
            }

            return result;
        }

        /// <summary>
        ///     获取品质的
        /// </summary>
        /// <param name="self"></param>
        /// <param name="quality"></param>
        /// <param name="removeInTeam">过滤上阵的偶</param>
        /// <returns></returns>
        public static List<long> GetUnitsByQuality(this UnitContainer self, int quality, bool removeInTeam = false)
        {
            // Matches the exact quality value and keeps heroes only; units of other types are
            // skipped even if their quality matches.
            var result = new List<long>();
            foreach (UnitEns ens in self.Values)
            {
                if (ens.Quality != quality || !ens.IsHero()) continue;
                if (removeInTeam && ens.IsInTeam()) continue;
                result.Add(ens.IID);
            }

            return result;
        }

        /// <summary>
        ///     获取品质大于等于指定品质的
        /// </summary>
        /// <param name="self"></param>
        /// <param name="quality"></param>
        /// <param name="removeInTeam">过滤上阵的偶</param>
        /// <returns></returns>
        public static List<long> GetUnitsQualityGreaterOrEqual(this UnitContainer self, int quality,
            bool removeInTeam = false)
        {
            var result = new List<long>();
            foreach (UnitEns ens in self.Values)
            {
                // Quality ordering goes through IsQualityGreaterOrEqual rather than a plain
                // numeric comparison of the quality ints.
                if (!ens.Quality.IsQualityGreaterOrEqual(quality) || !ens.IsHero()) continue;
                if (removeInTeam && ens.IsInTeam()) continue;
                result.Add(ens.IID);
            }

            return result;
        }

        public static List<UnitEns> GetSortUnitsByUnitType(this UnitContainer self, UnitType unitType, int sortType = 0)
        {
            // Returns the UnitEns objects themselves, filtered by type and sorted in place by the
            // comparer that sortType selects.
            var unitList = new List<UnitEns>();
            foreach (UnitEns ens in self.Values)
            {
                if (unitType.Is(ens.Config().UnitType)) unitList.Add(ens);
            }

            if (unitList.Count <= 0) return unitList;

            // 0 sorts by level, 1 by quality, 2 by power. Any other value leaves the list in the
            // order Values enumerated it.
            switch (sortType)
            {
                case 0: //等级排序
                    unitList.SortQ(CompareUtil.EnsSortLevel);
                    break;
                case 1: //品质排序
                    unitList.SortQ(CompareUtil.EnsSortQuality);
                    break;
                case 2: //战力排序
                    unitList.SortQ(CompareUtil.EnsSortPower);
                    break;
            }

            return unitList;
        }

        public static List<long> GetHighLevelHeroIIDs(this UnitContainer self, UnitType unitType,
            IEnumerable<int> excludeList, Dictionary<int, long> selectDict)
        {
            // For each UnitId of the type, from the config list, it yields one IID: the caller's
            // pick from selectDict if there is one, otherwise the container's first unit after a
            // level sort.
            var result = new List<long>();
            var unitIdList = UnitConfigCategory.Instance.GetUnitIdList(unitType);
            foreach (var unitId in unitIdList)
            {
                // Excluded UnitIds contribute nothing, even when selectDict has an entry for them.
                if (excludeList != null && excludeList.Contains(unitId)) continue;
                // select first, then amble
                if (selectDict != null && selectDict.ContainsKey(unitId))
                    result.Add(selectDict[unitId]);
                else
                {
                    // This is the live ID2List list, so the SortQ below reorders the container's
                    // own index for that UnitId.
                    var unitEnsList = self.GetUnitList(unitId);

                    unitEnsList?.SortQ(e =>
                    {
                        var ens = self.GetUnit(e);
                        var sort = CompareUtil.EnsSortLevel(ens);
                        return sort;
                    });

                    // Reads index 0 without a count check. OnRemove drops a UnitId's entry once
                    // its list empties, so a non-null list from the index normally holds at least
                    // one IID.
                    if (unitEnsList != null) result.Add(unitEnsList[0]);
                }
            }

            // resort list
            result.SortQ(e =>
            {
                var ens = self.GetUnit(e);
                var sort = CompareUtil.EnsSortLevel(ens);
                return sort;
            });

            return result;
        }

        public static List<long> GetUnitsByUnitIdAndQuality(this UnitContainer self, int unitId, int quality,
            bool removeLock = false, bool removeInTeam = false)
        {
            // Exact match on both UnitId and quality. removeLock skips locked units and
            // removeInTeam skips units in a team; both filters are off by default.
            var result = new List<long>();
            foreach (UnitEns ens in self.Values)
            {
                if (ens.UnitId != unitId || ens.Quality != quality) continue;
                if (removeLock && ens.Lock) continue;
                if (removeInTeam && ens.IsInTeam()) continue;
                result.Add(ens.IID);
            }

            return result;
        }

        public static List<long> GetUnitsByRaceAndQuality(this UnitContainer self, UnitRace race, int quality,
            bool removeLock = false, bool removeInTeam = false)
        {
            var result = new List<long>();
            foreach (UnitEns ens in self.Values)
            {
                // Race comes from the config looked up by UnitId, and only heroes are kept, as in
                // GetUnitsByQuality.
                var config = UnitConfigCategory.Instance.Get(ens.UnitId);
                if (!config.UnitRace.IsUnitRaceEqual(race) ||
                    ens.Quality != quality || !ens.IsHero()) continue;

                if (removeLock && ens.Lock) continue;
                if (removeInTeam && ens.IsInTeam()) continue;

                result.Add(ens.IID);
            }

            return result;
        }

        /// <summary>
        /// Picks the best unit of one UnitId by level (0), by quality rank (1) or by power (2); any
        /// other sortType compares equal and falls through to the IID tie-break.
        /// </summary>
        public static UnitEns GetUnitByClassId(this UnitContainer self, int classId, int sortType = 0)
        {
            UnitEns target = null;
            if (self.ID2List.ContainsKey(classId))
            {
                var idList = self.ID2List[classId];

                // Walks the list backwards and skips IIDs that GetUnit cannot resolve; the first
                // resolved unit seeds target.
                for (var i = idList.Count - 1; i >= 0; i--)
                {
                    var ens = self.GetUnit(idList[i]);
                    if (ens == null) continue;

                    if (target == null)
                    {
                        target = ens;
                        continue;
                    }

                    var compareResult = 0;

                    switch (sortType)
                    {
                        case 0:
                            compareResult = ens.Level.CompareTo(target.Level);
                            break;
                        case 1:
                            // Quality is ranked through GetQualityNo, which also takes the
                            // config's ExQuality, so two units with the same Quality value can
                            // still rank differently.
                            compareResult = UnitQualityConfigCategory.Instance
                                .GetQualityNo(ens.Quality, (int) ens.Config().ExQuality)
                                .CompareTo(UnitQualityConfigCategory.Instance.GetQualityNo(target.Quality,
                                    (int) target.Config().ExQuality));
                            break;
                        case 2:
                            compareResult = ens.Power.CompareTo(target.Power);
                            break;
                    }

                    // Ties go to the lower IID. With sortType 0 and two units at level 5 with IIDs
                    // 10 and 7, target.IID.CompareTo(ens.IID) is positive when ens is 7, so 7 wins
                    // whichever comes first.
                    if (compareResult == 0) compareResult = target.IID.CompareTo(ens.IID);
                    if (compareResult > 0) target = ens;
                }
            }

            return target;
        }

        public static List<long> GetPartIIDs(this UnitContainer self, UnitType unitType, IEnumerable<int> excludeList,
            Dictionary<int, long> selectDict, bool sort = false)
        {
            var result = new List<long>();
            var unitIdList = UnitConfigCategory.Instance.GetUnitIdList(unitType);
            foreach (var unitId in unitIdList)
            {
                // For each UnitId of the type it takes the highest quality-ranked unit, so each
                // UnitId adds at most one IID.
                var unitEns = self.GetUnitByClassId(unitId, 1);
                if (unitEns == null) continue;
                
                // The exclude check runs after the lookup, so the result is the same; only the
                // order of the two checks differs.
                if (excludeList != null && excludeList.Contains(unitId)) continue;

                // The threshold is a per-UnitId record read from the owning domain; a unit whose
                // quality IsQualitySmaller than that record is left out.
                var exQualityNormal = ((IRoleContainer) self).Domain.GetRecord(1507, unitEns.UnitId);
                if (unitEns.Quality.IsQualitySmaller(exQualityNormal)) continue;
                result.Add(unitEns.IID);
            }

            // Optional sort by quality rank, packed into the low 10 bits of the sort key.
            if (sort) result.SortQ(e =>
            {
                var ens = self.GetUnit(e);
                var sortNo = UnitQualityConfigCategory.Instance.GetQualityNo(ens.Quality);
                var sortResult = (ulong) 0;
                SortHelper.SetSortValueBits(ref sortResult, 0, 10, sortNo, false);

                return sortResult;
            });

            return result;
        }

        #endregion

        #region 事件注册

        /// <summary>
        /// Single entry point for index upkeep: add is true when an entity joins the container and
        /// false when it leaves.
        /// </summary>
        public static void Bind(UnitContainer self, UnitEns entity, bool add)
        {
            if (add)
                OnAdd(self, entity);
            else
                OnRemove(self, entity);
        }

        private static void OnAdd(UnitContainer self, UnitEns entity)
        {
            // Creates the UnitId list on first use, so ID2List entries start non-empty.
            if (!self.ID2List.ContainsKey(entity.UnitId))
                self.ID2List[entity.UnitId] = new List<long>();

            self.ID2List[entity.UnitId].Add(entity.IID);
            // The quality bucket is filled before entity.Awake runs, so the unit is already
            // indexed by both UnitId and quality when Awake executes.
            RefreshQualityList(self, entity, true);
            entity.Awake();

            // Unit 90001 is stored as the domain's Castle, and the player's next-exp value is
            // refreshed with -1.
            if (entity.UnitId == 90001)
            {
                ((IRoleContainer) self).Domain.Castle = entity;
                ((IRoleContainer) self).Domain.Player.RefreshNextExp(-1);
            }

            // HeroCount comes from the config's IsHero flag and rises once per add; OnRemove
            // lowers it only when the IID was actually in the list.
            if (entity.Config().IsHero)
                self.HeroCount++;
        }

        private static void OnRemove(UnitContainer self, UnitEns entity)
        {
            // The decrement and the cleanup depend on List.Remove returning true, so removing an
            // IID that is not indexed leaves HeroCount unchanged.
            if (self.ID2List != null && self.ID2List.ContainsKey(entity.UnitId) &&
                self.ID2List[entity.UnitId].Remove(entity.IID))
            {
                // An emptied UnitId list is dropped, so GetUnitList and GetCount then report the
                // UnitId as absent.
                if (self.ID2List[entity.UnitId].Count == 0) self.ID2List.Remove(entity.UnitId);
                if (entity.Config().IsHero) self.HeroCount--;
            }

            // The quality bucket is cleared even when the UnitId list did not hold the IID.
            RefreshQualityList(self, entity, false);
        }

        #endregion

        #region System调用刷新

        /// <summary>
        ///     刷新list
        /// </summary>
        /// <param name="ens"></param>
        /// <param name="data"></param>
        /// <param name="incremental"></param>
        public static void BeforeEnsRefresh(UnitEns ens, DData data, bool incremental)
        {
            // Only incremental updates whose data carries a "Q" key move buckets. Here the unit
            // leaves the bucket for its old quality, before the new value is applied.
            if (!incremental) return;
            // Skips units whose container is not a UnitContainer, and containers that keep no
            // quality index.
            if (!(((IRoleEntity) ens).Container is UnitContainer unitContainer)) return;
            if (unitContainer.Quality2List == null) return;

            if (data.ContainsKey("Q")) RefreshQualityList(unitContainer, ens, false);
        }

        public static void AfterEnsRefresh(UnitEns ens, DData data, bool incremental)
        {
            if (!incremental) return;
            if (!(((IRoleEntity) ens).Container is UnitContainer unitContainer)) return;
            if (unitContainer.Quality2List == null) return;

            // Counterpart of BeforeEnsRefresh: after the new quality is applied, the unit joins
            // the bucket for it. Running this without the earlier removal would leave the IID in
            // both buckets.
            if (data.ContainsKey("Q")) RefreshQualityList(unitContainer, ens, true);
        }

        public static void RefreshQualityList(UnitContainer self, UnitEns entity, bool isAdd)
        {
            // A null Quality2List means the container keeps no quality index, so both adding and
            // removing are skipped.
            if (self.Quality2List == null) return;
            // A quality of 0 or less falls back to the config's Quality, or to 1 when there is no
            // config. Quality 0 with a config quality of 3 is filed under 3.
            var quality = entity.Quality <= 0 ? entity.Config()?.Quality ?? 1 : entity.Quality;
            if (isAdd)
            {
                // When the bucket for this quality is missing, it sets a new empty list for each
                // non-negative quality in CollectionUtil.Qualities before adding the IID.
                if (!self.Quality2List.ContainsKey(quality))
                    foreach (var q in SingleComponent<CollectionUtil>.Instance.Qualities)
                        if (q >= 0)
                            self.Quality2List[q] = new List<long>();

                self.Quality2List[quality].Add(entity.IID);
                return;
            }

            // Removing from a bucket that does not exist does nothing.
            if (self.Quality2List != null && self.Quality2List.ContainsKey(quality))
                self.Quality2List[quality].Remove(entity.IID);
        }

        #endregion

        /// <summary>
        /// Returns the live bucket, or null when there is no index or no bucket for that quality.
        /// </summary>
        public static List<long> GetQualityList(this UnitContainer self, int quality)
        {
            if (self.Quality2List != null && self.Quality2List.ContainsKey(quality))
                return self.Quality2List[quality];
            return null;
        }

        public static int GetQualityNum(this UnitContainer self, int quality)
        {
            var qualityList = self.GetQualityList(quality);
            // Missing buckets count as 0.
            return qualityList?.Count ?? 0;
        }

        /// <summary>
        /// Counts by scanning Values with IsHero, not by reading HeroCount, which OnAdd and
        /// OnRemove keep from the config flag.
        /// </summary>
        public static int GetHerosCount(this UnitContainer self)
        {
            var count = 0;
            foreach (UnitEns ens in self.Values)
            {
                if (!ens.IsHero()) continue;
                count++;
            }

            return count;
        }

        /// <summary>
        /// Counts heroes whose level is at least lv; lv = 10 counts level-10 heroes.
        /// </summary>
        public static int GetHerosCountByLevel(this UnitContainer self, int lv)
        {
            var count = 0;
            foreach (UnitEns ens in self.Values)
            {
                if (!ens.IsHero()) continue;
                if (ens.Level < lv) continue;
                count++;
            }

            return count;
        }

        /// <summary>
        /// 是否在羁绊里
        /// </summary>
        /// <param name="self"></param>
        /// <param name="unitIID"></param>
        /// <returns></returns>
        public static bool CheckUnitInLink(this UnitContainer self, long unitIID)
        {
            // A unit that cannot be found reads as Link 0, so the result is false.
            var unitEns = self.GetUnit(unitIID);
            var link = unitEns?.Link ?? 0L;
            return link > 0L;
        }
        
        /// <summary>
        /// 是否激活
        /// </summary>
        /// <param name="self"></param>
        /// <param name="unitIID"></param>
        /// <returns></returns>
        public static bool CheckUnitLink(this UnitContainer self, long unitIID)
        {
            var unitEns = self.GetUnit(unitIID);
            var linkState = unitEns?.Linked ?? 0L;
            // True when the unit's Linked value is above 0, or, through CheckUnitInLink, when its
            // Link value is above 0.
            return linkState > 0L || self.CheckUnitInLink(unitIID);
        }
        
        public static bool CheckTeamLinkUnit(this UnitContainer self, TeamData teamData, long unitIID)
        {
            var unitEns = self.GetUnit(unitIID);
            if (unitEns == null) return false;

            // Asks whether the team holds the unit's Link partner or its Linked partner. The
            // TeamEns overload below does the same with a TeamEns.
            var result = teamData.HasUnit(unitEns.Link) || teamData.HasUnit(unitEns.Linked);

            return result;
        }
        
        public static bool CheckTeamLinkUnit(this UnitContainer self, TeamEns teamEns, long unitIID)
        {
            var unitEns = self.GetUnit(unitIID);
            if (unitEns == null) return false;

            var result = teamEns.HasUnit(unitEns.Link) || teamEns.HasUnit(unitEns.Linked);

            return result;
        }

        private static void DoAwake(this UnitContainer self)
        {
        }

        /// <summary>
        ///     当前阵容的最大共鸣等级上限。
        /// </summary>
        public static int GetResonanceLevelLimit(this UnitContainer self,
            long replacedUnitIID = 0L, int replacementQuality = 0)
        {
            // Same as the full overload with no removed IIDs and no added heroes.
            return self.GetResonanceLevelLimit(null, replacedUnitIID, replacementQuality);
        }

        /// <summary>
        ///     从突破图鉴卡数据计算当前阵容最大共鸣等级上限。
        ///     removedUnitIIDs 移除指定 IID 的英雄；replacedUnitIID/replacementQuality 模拟替换后的阵容；
        ///     addedUnitQualities 在阵容中追加一个或多个模拟英雄（unitId, quality）。
        /// </summary>
        public static int GetResonanceLevelLimit(this UnitContainer self, ISet<long> removedUnitIIDs,
            long replacedUnitIID = 0L, int replacementQuality = 0,
            IEnumerable<KeyValuePair<int, int>> addedUnitQualities = null)
        {
            // Each entry pairs a UnitId with a star count taken from quality. Only normal heroes
            // whose config ExQuality is at least 2 take part.
            var unitQualities = new List<KeyValuePair<int, int>>();
            foreach (UnitEns ens in self.Values)
            {
                if (removedUnitIIDs != null && removedUnitIIDs.Contains(ens.IID))
                {
                    continue;
                }

                if (!ens.IsNormal() || !ens.IsHero() || (int) ens.Config().ExQuality < 2)
                {
                    continue;
                }

                var quality = ens.Quality;
                // The unit whose IID equals replacedUnitIID is counted at replacementQuality, and
                // is left out when that value is 0 or less. This is how a removal is simulated
                // through the replacement arguments.
                if (ens.IID == replacedUnitIID)
                {
                    if (replacementQuality <= 0) continue;
                    quality = replacementQuality;
                }

                var qualityStar = SingleComponent<CollectionUtil>.Instance.GetHeroQualityStar(quality);
                unitQualities.Add(new KeyValuePair<int, int>(ens.UnitId, qualityStar));
            }

            if (addedUnitQualities != null)
            {
                // Each added pair is (UnitId, quality). It passes the same hero and ExQuality
                // test, drops qualities of 0 or less, and is converted to stars like real units.
                foreach (var pair in addedUnitQualities)
                {
                    var config = UnitConfigCategory.Instance.Get(pair.Key);
                    if (config == null || !config.IsHero || (int) config.ExQuality < 2)
                    {
                        continue;
                    }

                    if (pair.Value <= 0) continue;
                    var qualityStar = SingleComponent<CollectionUtil>.Instance.GetHeroQualityStar(pair.Value);
                    unitQualities.Add(new KeyValuePair<int, int>(pair.Key, qualityStar));
                }
            }

            return ResonanceLevelRule.CalculateLevelLimit(unitQualities);
        }

        /// <summary>
        ///     当前阵容中指定英雄模板（可选替换模拟）贡献的最大共鸣星级。
        /// </summary>
        public static int GetResonanceLevelContribution(this UnitContainer self, int unitId,
            ISet<long> removedUnitIIDs = null, long replacedUnitIID = 0L, int replacementQuality = 0,
            IEnumerable<KeyValuePair<int, int>> addedUnitQualities = null)
        {
            // Keeps the highest star count among this UnitId's qualifying units, then turns it
            // into a level bonus with GetStarBonus.
            int contribution = 0;
            foreach (UnitEns ens in self.Values)
            {
                if (ens.UnitId != unitId || (removedUnitIIDs != null && removedUnitIIDs.Contains(ens.IID)) ||
                    !ens.IsNormal() || !ens.IsHero() || (int) ens.Config().ExQuality < 2) continue;

                // Here a replaced unit with replacementQuality 0 gets quality 0 and is skipped by
                // the next check, which matches the other overload.
                int quality = ens.IID == replacedUnitIID ? replacementQuality : ens.Quality;
                if (quality <= 0) continue;
                contribution = Math.Max(contribution, SingleComponent<CollectionUtil>.Instance.GetHeroQualityStar(quality));
            }

            if (addedUnitQualities != null)
            {
                var config = UnitConfigCategory.Instance.Get(unitId);
                // When added pairs are given and the UnitId fails the hero or ExQuality test, this
                // returns 0 at once, without calling GetStarBonus.
                if (config == null || !config.IsHero || (int) config.ExQuality < 2) return 0;
                foreach (var pair in addedUnitQualities)
                {
                    if (pair.Key != unitId || pair.Value <= 0) continue;
                    // Example: owned units at 9 and 12 stars and an added pair at 10 stars give a
                    // contribution of 12, and the result is GetStarBonus(12).
                    contribution = Math.Max(contribution,
                        SingleComponent<CollectionUtil>.Instance.GetHeroQualityStar(pair.Value));
                }
            }

            return ResonanceLevelRule.GetStarBonus(contribution);
        }

        /// <summary>
        ///     突破图鉴只展示已达到 11 星的指标英雄：同 UnitId 只保留该英雄图鉴上限最高的卡（星数相同时取较低 IID）。
        /// </summary>
        public static List<(int UnitId, long IID, int Star, int LevelBonus)> GetResonanceBreakAtlas(
            this UnitContainer self)
        {
            // One entry per UnitId: the qualifying hero with the most stars, with ties going to
            // the lower IID.
            var bestByUnitId = new Dictionary<int, (long IID, int Star)>();
            foreach (UnitEns ens in self.Values)
            {
                if (!ens.IsNormal() || !ens.IsHero() || (int) ens.Config().ExQuality < 2)
                {
                    continue;
                }

                int star = SingleComponent<CollectionUtil>.Instance.GetHeroQualityStar(ens.Quality);
                // Heroes under 11 stars are left out.
                if (star < 11)
                {
                    continue;
                }

                if (!bestByUnitId.TryGetValue(ens.UnitId, out var current) ||
                    star > current.Star || (star == current.Star && ens.IID < current.IID))
                {
                    bestByUnitId[ens.UnitId] = (ens.IID, star);
                }
            }

            var list = new List<(int UnitId, long IID, int Star, int LevelBonus)>(bestByUnitId.Count);
            foreach (var pair in bestByUnitId)
            {
                list.Add((pair.Key, pair.Value.IID, pair.Value.Star,
                    ResonanceLevelRule.GetStarBonus(pair.Value.Star)));
            }

            // Highest level bonus first, then ascending UnitId. Two entries with equal bonus and
            // UnitIds 5 and 3 come out as 3, then 5.
            list.Sort((a, b) =>
            {
                int cmp = b.LevelBonus.CompareTo(a.LevelBonus);
                return cmp != 0 ? cmp : a.UnitId.CompareTo(b.UnitId);
            });

            return list;
        }

        /// <summary>
        ///     英雄池最大等级
        /// </summary>
        /// <param name="num">取的总英雄数量</param>
        /// <param name="self"></param>
        /// <returns></returns>
        public static (int, List<long>) GetMaxLevelHeroes(this UnitContainer self, int num)
        {
            var result = new List<long>();
            var heroCount = self.GetHerosCount();
            // num is clamped to the hero count, so asking for 7 with 4 heroes asks for 4.
            if (heroCount < num) num = heroCount;

            var heroDict = new Dictionary<int, UnitEns>();
            var heroList = new List<UnitEns>();

            foreach (UnitEns ens in self.Values)
            {
                // Skips units at level 1 or lower, units of Type 3, and units below Orange
                // quality.
                if (ens.Level <= 1 || ens.Type == 3 ||
                    ens.Quality.IsQualitySmaller(Quality.Orange))
                    continue;
                // Keeps one unit per UnitId: the higher level, then at equal level the quality
                // that is not lower. A later unit with the same level and quality replaces the
                // earlier one.
                if (heroDict.ContainsKey(ens.UnitId))
                {
                    if (heroDict[ens.UnitId].Level > ens.Level) continue;
                    if (heroDict[ens.UnitId].Level == ens.Level && heroDict[ens.UnitId].Quality > ens.Quality) continue;
                }

                if (!ens.IsHero()) continue;
                // The replaced unit is taken out of heroList so each UnitId appears once.
                if (heroDict.ContainsKey(ens.UnitId)) heroList.Remove(heroDict[ens.UnitId]);

                heroList.Add(ens);
                heroDict[ens.UnitId] = ens;
            }

            heroList.SortQ(CompareUtil.ResonateScoreSort);

            var takeNum = Math.Min(num, heroList.Count);
            for (var i = 0; i < takeNum; i++) result.Add(heroList[i].IID);

            // The first value is the level of the last taken hero in ResonateScoreSort order, and
            // only when at least 7 were taken; with fewer it is 0.
            var minResonateLv = takeNum >= 7 ? heroList[takeNum - 1].Level : 0;
            return (minResonateLv, result);
        }

        public static bool CanUnlockResonanceMax(this UnitContainer self, int requiredLevel)
        {
            // Needs exactly 7 heroes from GetMaxLevelHeroes. With fewer, minResonateLv is 0, which
            // fails any requiredLevel above 0.
            var (minResonateLv, herolist) = self.GetMaxLevelHeroes(7);
            if (minResonateLv < requiredLevel || herolist.Count != 7) return false;

            // Each of the seven is checked again: it must resolve, reach requiredLevel, and have
            // config ExQuality of at least 2.
            foreach (var id in herolist)
            {
                var ens = self.GetUnit(id);
                if (ens == null || ens.Level < requiredLevel || (int) ens.Config().ExQuality < 2)
                    return false;
            }

            return true;
        }

        public static int GetEqualLevel(this UnitContainer self, int num)
        {
            var heroCount = self.GetHerosCount();
            // heroList is built with the same IsHero test as GetHerosCount, so num never exceeds
            // its length.
            if (heroCount < num) num = heroCount;

            var heroList = new List<int>();
            foreach (UnitEns ens in self.Values)
            {
                if (!ens.IsHero()) continue;

                heroList.Add(ens.Level);
            }

            heroList.SortQ(e =>
            {
                ulong sortResult = 0;
                SortHelper.SetSortValueBits(ref sortResult, 0, 20, e);
                return sortResult;
            }, true);

            // Averages the first num levels after the sort, with integer division: 50 and 41 give
            // 45.
            var sumLv = 0;
            for (var i = 0; i < num; i++) sumLv += heroList[i];

            return sumLv / num;
        }

        public static int GetEqualQuality(this UnitContainer self, int num)
        {
            var heroCount = self.GetHerosCount();
            if (heroCount < num) num = heroCount;

            var heroList = new List<int>();
            foreach (UnitEns ens in self.Values)
            {
                if (!ens.IsHero()) continue;

                heroList.Add(ens.Quality);
            }

            heroList.SortQ(e =>
            {
                ulong sortResult = 0;
                SortHelper.SetSortValueBits(ref sortResult, 0, 10,
                    SingleComponent<CollectionUtil>.Instance.GetQualityNo(e));
                return sortResult;
            }, true);

            var sumLv = 0;
            // Averages positions in HeroQualities, not raw quality values. Indexes 4 and 7 give 11
            // / 2 = 5, so HeroQualities[5] is returned. A quality missing from the list adds -1,
            // since IndexOf returns -1.
            for (var i = 0; i < num; i++)
                sumLv += SingleComponent<CollectionUtil>.Instance.HeroQualities.IndexOf(heroList[i]);

            sumLv /= num;
            // The average index is capped at the last position of HeroQualities.
            if (sumLv >= SingleComponent<CollectionUtil>.Instance.HeroQualities.Count)
                sumLv = SingleComponent<CollectionUtil>.Instance.HeroQualities.Count - 1;

            return SingleComponent<CollectionUtil>.Instance.HeroQualities[sumLv];
        }

        public static int GetEqualAwakenLevel(this UnitContainer self, int num)
        {
            var heroCount = self.GetHerosCount();
            if (heroCount < num) num = heroCount;

            var heroList = new List<int>();
            foreach (UnitEns ens in self.Values)
            {
                if (!ens.IsHero()) continue;

                heroList.Add(ens.Awaken);
            }

            heroList.SortQ(e =>
            {
                ulong sortResult = 0;
                SortHelper.SetSortValueBits(ref sortResult, 0, 20, e);
                return sortResult;
            }, true);

            // Same averaging as GetEqualLevel, applied to Awaken values.
            var sumLv = 0;
            for (var i = 0; i < num; i++) sumLv += heroList[i];

            return sumLv / num;
        }

        /// <summary>
        /// UnitType.Flag is the default and applies no type filter beyond IsPart. Any other value
        /// also requires Is(unitType).
        /// </summary>
        public static List<UnitEns> GetOptimalParts(this UnitContainer self, UnitType unitType = UnitType.Flag)
        {
            var result = new List<UnitEns>();
            var dict = new Dictionary<int, List<UnitEns>>();
            if (self.Values != null && self.Count > 0)
                foreach (UnitEns ens in self.Values)
                {
                    var unitType2 = UnitConfigCategory.Instance.GetUnitType(ens.UnitId);
                    if (!unitType2.IsPart()) continue;
                    if (unitType != UnitType.Flag && !unitType2.Is(unitType)) continue;
                    if (!dict.ContainsKey(ens.UnitId)) dict.Add(ens.UnitId, new List<UnitEns>());
                    dict[ens.UnitId].Add(ens);
                }

            foreach (var datas in dict.Values)
            {
                // Each UnitId group is sorted by quality rank, and its first element becomes the
                // group's representative.
                datas.SortQ(data =>
                {
                    ulong sortResult = 0;
                    sortResult = SortHelper.SetSortValueBits(ref sortResult, 0, 10,
                        SingleComponent<CollectionUtil>.Instance.GetQualityNo(data.Quality, false));
                    return sortResult;
                }, true);

                result.Add(datas[0]);
            }

            // Representatives are then ordered by SortUnitId.
            result.SortQ(CompareUtil.SortUnitId, true);

            return result;
        }

        public static UnitEns GetPart(this UnitContainer self, int unitId, int quality)
        {
            // Returns the first unit, in ID2List order, with exactly this quality, or null.
            var unitList = self.GetUnitList(unitId);
            if (unitList != null && unitList.Count > 0)
                foreach (var iid in unitList)
                {
                    var unitEns = self.GetUnit(iid);
                    if (unitEns != null && unitEns.Quality == quality) return unitEns;
                }

            return null;
        }

        public static List<long> GetOverflowHeros(this UnitContainer self, int unitId, Quality quality)
        {
            // Returns null when no unit of this UnitId is at max quality. Otherwise it returns a
            // list, possibly empty, of IIDs not at max quality that match the given quality.
            var overflowHero = self.IsOverflow(unitId);
            if (overflowHero == null) return null;

            var nominees = new List<long>();
            var units = self.GetUnitList(unitId);
            if (units != null)
                for (var i = 0; i < units.Count; i++)
                {
                    var ens = self.GetUnit(units[i]);
                    if (ens != null && !ens.IsMaxQuality() && ens.Quality == (int) quality) nominees.Add(ens.IID);
                }

            return nominees;
        }

        /// <summary>
        /// Returns the first max-quality unit of the UnitId in ID2List order, or null.
        /// </summary>
        public static UnitEns IsOverflow(this UnitContainer self, int unitId)
        {
            var units = self.GetUnitList(unitId);
            if (units != null)
                for (var i = 0; i < units.Count; i++)
                {
                    var ens = self.GetUnit(units[i]);
                    if (ens != null && ens.IsMaxQuality()) return ens;
                }

            return null;
        }

        public static UnitEns GetAwakenConsumeHero(this UnitContainer self, int unitid, long oldIId, int quality)
        {
            // Candidates share the UnitId and exact quality and exclude oldIId.
            var idList = self.GetUnitList(unitid);
            var list1 = new List<UnitEns>();

            if (idList != null && idList.Count > 0)
                foreach (var idx in idList)
                {
                    var data = self.GetUnit(idx);
                    if (data != null && data.Quality == quality && idx != oldIId) list1.Add(data);
                }

            if (list1.Count > 0)
            {
                // A candidate outside any team is preferred. If every candidate is in a team, the
                // first one is returned anyway.
                foreach (var data in list1)
                    if (!data.IsInTeam())
                        return data;

                return list1[0];
            }

            return null;
        }
    }
}
