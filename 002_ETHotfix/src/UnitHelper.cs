/*
 * Collects unit helpers for a game: hero feature ids and star counts, upgrade costs, how far a
 * unit can level with the player's gold, exp and dust, and whether a quality-up has enough
 * material units. Its largest part turns a SkillSite enum value into a list of battle unit ids.
 * InvokeSkillSite finds a method named "SkillSite_" plus the enum name by reflection, caches it,
 * and calls it with the caller's arguments. Those methods append ids into the caller's LongArray,
 * drawing on camp site lists, castle teams, floors, columns, races, jobs and dead-unit lists. The
 * last part resolves encoded config values and applies feature data to BattleData groups and
 * abilities, returning an undo delegate when asked.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using ETModel;
using UnityEngine;
namespace ETHotfix
{
    [HideInHierarchy]
    public class UnitHelper : SingleComponent<UnitHelper>
    {
        /// <summary>
        /// Caches the reflected SkillSite_ method for each SkillSite value, keyed by the enum's
        /// int. A null entry is kept as well, so a value with no matching method is looked up only
        /// once.
        /// </summary>
        private Dictionary<int, MethodInfo> m_SkillSiteMethodDict;
        private object[] m_Args;
        /// <summary>
        /// Holds the runtime type of this instance, so GetMethod searches the type actually created
        /// rather than a fixed type.
        /// </summary>
        private Type m_Type;
        /// <summary>
        /// Awake builds the method cache through InitMethod. InvokeSkillSite locks on that
        /// dictionary, so it must run first; locking on a null reference, before Awake or after
        /// OnDisposed, throws ArgumentNullException.
        /// </summary>
        public void Awake()
        {
            this.InitMethod();
        }
        // 获取英雄图腾id
        public int GetHeroFeatureId(int unitId, int index)
        {
            // Index 0 to 2 gives unitId*100+20+index, so unitId 12 with index 1 gives 1221. Larger
            // even indexes give unitId*100+21+index/2, so index 4 gives 1223 and index 6 gives
            // 1224. Index 3 and 5 give fixed ids. Any other odd index, such as 7, leaves id at 0.
            int id = 0;
            if (index <= 2)
            {
                id = unitId * 100 + 20 + index;
            }
            else if (index % 2 == 0)
            {
                id = unitId * 100 + 21 + index / 2;
            }
            else if (index == 3)
            {
                id = 1000101;
            }
            else if (index == 5)
            {
                // Index 5 adds 3 to the fixed base for Soldier or Guardian jobs, 2 for Archer, and
                // 1 for any other job or when the unit config is missing.
                int appendId = 1;
                var unitConfig = UnitConfigCategory.Instance.Get(unitId);
                if (unitConfig != null)
                {
                    switch (unitConfig.UnitJob)
                    {
                        case UnitJob.Soldier:
                        case UnitJob.Guardian:
                            appendId = 3;
                            break;
                        case UnitJob.Archer:
                            appendId = 2;
                            break;
                    }
                }
                id = 1000101 + appendId;
            }
            return id;
        }
        // 获取对应颜色的星星数量
        public int GetStar(int quality)
        {
            // Stars come from CollectionUtil's table for the quality. In the two higher bands that
            // count is reduced by the stars of quality 3 or of quality 5, so each band restarts
            // its own star count.
            if (quality.IsQualitySmaller(Quality.RedPlus))
            {
                return SingleComponent<CollectionUtil>.Instance.GetHeroQualityStar(quality);
            }
            else if(quality.IsQualitySmaller(Quality.Gold))
            {
                return SingleComponent<CollectionUtil>.Instance.GetHeroQualityStar(quality) - SingleComponent<CollectionUtil>.Instance.GetHeroQualityStar(3);
            }
            return SingleComponent<CollectionUtil>.Instance.GetHeroQualityStar(quality) - SingleComponent<CollectionUtil>.Instance.GetHeroQualityStar(5);
        }

        // 获取对应颜色的星星数量
        public int GetPartStar(int quality)
        {
            // Qualities above 10 use the last digit, plus 1 while below 41. So 23 gives 3+1=4, 42
            // gives 2, and 41 gives 1. Any quality of 10 or less gives 1.
            return (quality > 10) ? quality % 10 + (quality < 41 ? 1 : 0) : 1;
        }

        /// <summary>
        /// Maps a star count back to a quality through the HeroQualities list. Star is clamped to
        /// 1..Count first, so 0 reads the first entry and a star past the end reads the last.
        /// </summary>
        public int GetQuality(int star)
        {
            star = Mathf.Clamp(star, 1, SingleComponent<CollectionUtil>.Instance.HeroQualities.Count);
            var quality = SingleComponent<CollectionUtil>.Instance.HeroQualities[star - 1];
            return quality;
        }

        /// <summary>
        /// Only type 1 or 2 get a base gold cost from the grow-factor table. The switch then passes
        /// the cost through a RoleExtension adjustment chosen by UnitType. Armor and Amplifier
        /// types reach their adjustment with a base of 0, and any other type returns the base
        /// unchanged.
        /// </summary>
        public int GetUpgradeCostGold(Player player, int type, int level, int growLv = 1)
        {
            int cost = 0;
            bool b = type == 2 || type == 1;
            if (b)
            {
                cost = UnitGrowFactorConfigCategory.Instance.GetGold(level, growLv);
            }
            // The int type is cast to UnitType here. The 1-or-2 gate above compares the raw int,
            // so both tests read the same argument in two ways.
            switch ((UnitType)type)
            {
                case UnitType.Soldier:
                case UnitType.Guardian:
                    cost = RoleExtension.GetHeroUpgradeCostGold(player, cost);
                    break;
                case UnitType.Armor:
                    cost = RoleExtension.GetArmorUpgradeCostGold(player, cost);
                    break;
                case UnitType.Amplifier:
                    cost = RoleExtension.GetAmplifierUpgradeCostGold(player, cost);
                    break;
            }
            return cost;
        }
        /// <summary>
        /// Exp cost follows the same 1-or-2 gate as gold and reads GetUnitExp for the level and
        /// growLv span. Other types cost 0 exp, and player is not read.
        /// </summary>
        public int GetUpgradeCostExp(Player player, int type, int level, int growLv = 1)
        {
            int num = 0;
            bool b = type == 2 || type == 1;
            if (b)
            {
                num = UnitGrowFactorConfigCategory.Instance.GetUnitExp(level, growLv);
            }
            return num;
        }
        /// <summary>
        /// Dust cost uses the same gate and reads GetHeroDust. GetIsEnough compares these three
        /// costs against what the player holds.
        /// </summary>
        public int GetUpgradeCostDust(Player player, int type, int level, int growLv = 1)
        {
            int num = 0;
            bool b = type == 2 || type == 1;
            if (b)
            {
                num = UnitGrowFactorConfigCategory.Instance.GetHeroDust(level, growLv);
            }
            return num;
        }
        /// <summary>
        /// Answers yes only if every material stage in the quality config can be filled. The stages
        /// run in order: copies of the same unit, the appointed unit, race quotas, then any hero of
        /// a given quality. Each stage starts only if the one before left need at 0. The unit must
        /// exist, must not be of the OtherWorld race, and must not already be at max quality.
        /// </summary>
        public bool CanQualityUp(Player player, int quality, int unitId, long unitIID, bool isQuick)
        {
            if (UnitQualityConfigCategory.Instance.GetIsMaxQuality(unitId, quality))
            {
                return false;
            }
            UnitEns unit = player.GetUnit(unitIID);
            if (unit == null)
            {
                return false;
            }
            if (unit.Config().UnitRace == UnitRace.OtherWorld)
            {
                return false;
            }
            UnitQualityConfig qualityConfig = UnitQualityConfigCategory.Instance.GetConfig(unit.Config().GetUnitForce(), quality);
            UnitConfig unitConfig = UnitConfigCategory.Instance.Get(unit.UnitId);
            if (qualityConfig == null || unitConfig == null)
            {
                return false;
            }

            // The pooled dictionary records the chosen material IIDs. The race and any stages
            // check it so a unit is not counted twice. Every return path after this point gives it
            // back to Pools.
            Dictionary<long, int> ingredient = Pools.GetDict<long, int>();
            int need = 0;
            // Self holds the material quality at index 0 and the count at index 1. For example,
            // [3, 2] needs two other unlocked copies of this unitId at quality 3.
            if (need == 0 && qualityConfig.Self.Length > 1)
            {
                List<long> unitList = player.GetUnitList(unitId);
                need = qualityConfig.Self[1];
                // unitList includes the upgrading unit itself, which is why one is taken from
                // Count. Quick mode rejects at once when more than one copy is needed and the unit
                // is already at quality 3 or above.
                if (unitList == null || unitList.Count - 1 < need || (isQuick && need > 1 && unit.Quality >= 3))
                {
                    Pools.Release(ingredient);
                    ingredient = null;
                    return false;
                }
                for (int i = 0; i < unitList.Count; i++)
                {
                    UnitEns material = player.GetUnit(unitList[i]);
                    // Skips missing, locked and self entries, and any whose quality differs from
                    // Self[0]. The loop stops as soon as need reaches 0.
                    if (material == null || material.Lock || material.IID == unitIID || material.Quality != qualityConfig.Self[0])
                    {
                        continue;
                    }
                    need--;
                    ingredient[unitList[i]] = 1;
                    if (need == 0)
                    {
                        break;
                    }
                }
            }
            // Appointed materials come from the unit list for the config's Appoint unit id.
            // Appoint[0] is the required quality and Appoint[1] the count. Count is compared to
            // need without subtracting one, because the upgrading unit is not in that list.
            if (need == 0 && qualityConfig.Appoint.Length > 1)
            {
                List<long> appointList = player.GetUnitList(unitConfig.Appoint);
                need = qualityConfig.Appoint[1];
                if (appointList == null || appointList.Count < need)
                {
                    Pools.Release(ingredient);
                    ingredient = null;
                    return false;
                }
                for (int j = 0; j < appointList.Count; j++)
                {
                    UnitEns material = player.GetUnit(appointList[j]);
                    if (material == null || material.Lock || material.IID == unitIID || material.Quality != qualityConfig.Appoint[0])
                    {
                        continue;
                    }
                    need--;
                    ingredient[appointList[j]] = 1;
                    if (need == 0)
                    {
                        break;
                    }
                }
            }
            // Quick mode refuses race-based materials for units at quality 3 or above, before any
            // search is done.
            if (need == 0 && qualityConfig.Race.Length > 1)
            {
                if (isQuick && unit.Quality >= 3)
                {
                    Pools.Release(ingredient);
                    ingredient = null;
                    return false;
                }

                List<int> unitListByRace = UnitConfigCategory.Instance.GetUnitListByRace((int)unitConfig.UnitRace);
                // Race is read as (quality, count) pairs. need is reset for each pair, so only the
                // last pair's leftover reaches the later stages and the final result.
                for (int k = 0; k < qualityConfig.Race.Length; k += 2)
                {
                    need = qualityConfig.Race[k + 1];
                    for (int l = 0; l < unitListByRace.Count; l++)
                    {
                        List<long> raceUnits = player.GetUnitList(unitListByRace[l]);
                        if (raceUnits == null)
                        {
                            continue;
                        }
                        for (int m = 0; m < raceUnits.Count; m++)
                        {
                            UnitEns material = player.GetUnit(raceUnits[m]);
                            if (material == null)
                            {
                                continue;
                            }
                            // Units already taken by the self or appoint stages are skipped here
                            // through the ingredient map. Without this check, one unit could fill
                            // two quotas.
                            if (material.Lock || material.IID == unitIID || ingredient.ContainsKey(material.IID))
                            {
                                continue;
                            }
                            if (material.Quality == qualityConfig.Race[k])
                            {
                                ingredient[raceUnits[m]] = 1;
                                need--;
                                if (need == 0)
                                {
                                    break;
                                }
                            }
                        }
                        if (need == 0)
                        {
                            break;
                        }
                    }
                }
            }
            // Any[0] is a quality and Any[1] a count. Candidates come from the container's list
            // for that quality, and only heroes are counted, again skipping units already chosen.
            if (need == 0 && qualityConfig.Any.Length != 0)
            {
                if (isQuick && unit.Quality >= 3)
                {
                    Pools.Release(ingredient);
                    ingredient = null;
                    return false;
                }
                need = qualityConfig.Any[1];
                List<long> qualityList = player.UnitContainer.GetQualityList(qualityConfig.Any[0]);
                for (int n = 0; n < qualityList.Count; n++)
                {
                    UnitEns material = player.GetUnit(qualityList[n]);
                    if (material == null)
                    {
                        continue;
                    }
                    if (material.Lock || material.IID == unitIID || ingredient.ContainsKey(material.IID))
                    {
                        continue;
                    }
                    if (material.IsHero())
                    {
                        ingredient[qualityList[n]] = 1;
                        need--;
                        if (need == 0)
                        {
                            break;
                        }
                    }
                }
            }
            // need <= 0 means every stage that ran was filled. A stage whose loop ran out of
            // candidates leaves need positive, and the answer is false.
            Pools.Release(ingredient);
            ingredient = null;
            return need <= 0;
        }
        /// <summary>
        /// Works out a quick-level target. Add the levels the player can afford to the current
        /// level, cap the result by the value of record 1014, then take the largest
        /// QuickLevelUpList step that does not exceed it. A missing unit gives 0.
        /// </summary>
        public int GetMaxQuickLevel(Player player, long unitIID)
        {
            UnitEns unit = player.GetUnit(unitIID);
            if (unit == null)
            {
                return 0;
            }
            int maxLevel = UnitQualityConfigCategory.Instance.GetMaxLevelByQuality((int)unit.Config().GetUnitForce(), unit.Quality);
            long gold = player.Profile.Gold;
            long unitExp = player.Profile.UnitExp;
            long dust = player.GetItemNum(1239);
            maxLevel = this.GetMaxUpgradeLevelEx(player, unit.UnitId, (int)unit.Config().UnitType, unit.Quality, unit.Level, maxLevel, gold, unitExp, dust); //计算最多升级等级	
            maxLevel += unit.Level;
            // The record caps the reachable absolute level. Without this cap, a rich player could
            // be offered a step past it.
            int record = player.GetRecord(1014);
            if (maxLevel > record)
            {
                maxLevel = record;
            }
            int result = 0;
            // Assumes the list rises. With [10, 20, 30] and maxLevel 25, the loop takes 10, then
            // 20, and breaks at 30, returning 20. With maxLevel 5 it returns 0.
            for (int i = 0; i < CommonConfig.QuickLevelUpList.Length; i++)
            {
                if (maxLevel < CommonConfig.QuickLevelUpList[i])
                {
                    break;
                }
                result = CommonConfig.QuickLevelUpList[i];
            }
            return result;
        }
        /// <summary>
        /// 计算最多升级等级
        /// </summary>
        /// <param name="type">单位类型</param>
        /// <param name="quality">品阶</param>
        /// <param name="level">当前等级</param>
        /// <param name="growLv">最多升级段数</param>
        /// <returns></returns>
        public int GetMaxUpgradeLevel(Player player, int unitId, int type, int quality, int level, int growLv = 1)
        {
            int upper= UnitLvConfigCategory.Instance.GetUpper(unitId, level, quality); //单位当前品阶可强化到等级
            growLv = Mathf.Min(growLv, upper - level);   //进阶等级（不能超过配置强化上限）
           

            // 1级的，直接返回一级
            if (growLv <= 1)
            {
                // When at most one level fits under the upper bound, this returns 1 or 0 from the
                // level bound alone and does not check resources.
                return level < upper ? 1 : 0;
            }
            long gold = player.Profile.Gold;   //玩家金币
            long unitExp = player.Profile.UnitExp; //单位经验
            long dust = player.GetItemNum(1239);   // 碎片数量
            // For larger spans, the player's gold, unit exp and the count of item 1239 go to
            // GetMaxUpgradeLevelEx as the budget.
            return GetMaxUpgradeLevelEx(player, unitId, type, quality, level, growLv, gold, unitExp, dust);
        }

        /// <summary>
        /// Returns how many levels, from 0 to growLv, can be bought from level with the given
        /// budget. It first tests one level and then the whole span, and only if neither settles
        /// the answer does it binary-search between them.
        /// </summary>
        public int GetMaxUpgradeLevelEx(Player player, int unitId, int type, int quality, int level, int growLv = 1, long haveGold = 0L, long haveExp = 0L, long haveDust = 0L)
        {
            int maxLevel = UnitQualityConfigCategory.Instance.GetMaxLevelByQuality(unitId, quality);
            // growLv is capped by the quality's max level minus the current level. A span of 0 or
            // 1 is returned without a resource check, and a negative span becomes 0.
            growLv = Mathf.Min(growLv, maxLevel - level);
            if (growLv <= 1)
            {
                return growLv > 0 ? growLv : 0;
            }
            // -1 means one level is unaffordable, so the answer is 0. 0 means the budget exactly
            // covers one level, so nothing more can be afforded and the answer is 1.
            int firstEnough = this.GetIsEnough(player, type, level, 0, haveGold, haveExp, haveDust, 1);
            if (firstEnough < 0)
            {
                return 0;
            }
            if (firstEnough == 0)
            {
                return 1;
            }
            // If the whole span is affordable, exactly or with surplus, the search is skipped.
            int allEnough = this.GetIsEnough(player,type, level, 0, haveGold, haveExp, haveDust, growLv);
            if (allEnough >= 0)
            {
                return growLv;
            }
            // Searches 1..growLv-1 for the largest affordable count, assuming cost rises with the
            // count. For example, growLv 10 with 10 unaffordable tries mid 5 (fits, low 6), mid 7
            // (fails, high 6), mid 6 (fits, low 7), and returns 6.
            int low = 1;
            int high = growLv - 1;
            int best = low;
            while (low <= high)
            {
                int mid = (low + high) / 2;
                int enough = this.GetIsEnough(player, type, level, 0, haveGold, haveExp, haveDust, mid);
                // An exact fit means one more level cannot be afforded, so mid is final and the
                // search stops early.
                if (enough == 0)
                {
                    best = mid;
                    break;
                }
                if (enough > 0)
                {
                    best = mid;
                    low = mid + 1;
                }
                else
                {
                    high = mid - 1;
                }
            }
            return best;
        }
        /// <summary>
        ///  从level+levelStep开始往上升growLv级，拥有的金币、经验、碎片是否足够
        /// </summary>
        /// <returns>-1:有不足 0:刚好足够 1:足够</returns>
        private int GetIsEnough(Player player, int type, int level, int levelStep, long haveGold, long haveExp, long haveDust, int growLv = 1)
        {
            // The grow-factor config for level and levelStep supplies the Id that is passed as the
            // level to the three cost lookups. Callers here always pass levelStep 0.
            int id = UnitGrowFactorConfigCategory.Instance.GetConfig(level, levelStep).Id;
            int upgradeCostGold = ETModel.SingleComponent<UnitHelper>.Instance.GetUpgradeCostGold(player, type, id, growLv);
            int upgradeCostExp = ETModel.SingleComponent<UnitHelper>.Instance.GetUpgradeCostExp(player, type, id, growLv);
            int upgradeCostDust = ETModel.SingleComponent<UnitHelper>.Instance.GetUpgradeCostDust(player, type, id, growLv);
            // long.CompareTo gives -1, 0 or 1, so each resource reports short, exact or surplus.
            // The result combines them with Min.
            int goldCompare = haveGold.CompareTo((long)upgradeCostGold);
            int expCompare = haveExp.CompareTo((long)upgradeCostExp);
            int dustCompare = haveDust.CompareTo((long)upgradeCostDust);
            // When dust covers its cost, only gold and exp decide, and an exact dust match does
            // not lower a surplus result to 0. When dust is short, it forces -1. Example: gold
            // exact (0) with exp surplus (1) returns 0.
            if (dustCompare >= 0)
            {
                return Mathf.Min(goldCompare, expCompare);
            }
            return Mathf.Min(new int[]
            {
                goldCompare,
                expCompare,
                dustCompare
            });
        }

        #region 英雄/武器/配件文本

        /// <summary>
        /// Builds "Heading·Name" from the unit config, with the dot only when both parts appear.
        /// The name is left out for heroes whose quality is not greater than 0. A missing config
        /// returns the id as text, and a config with neither part returns an empty string.
        /// </summary>
        public string GetUnitFullName(int id)
        {
            UnitConfig unit = UnitConfigCategory.Instance.Get(id);
            if (unit != null)
            {
                string name = string.Empty;
                if (!string.IsNullOrEmpty(unit.Heading))
                {
                    name += unit.Heading;
                }
                // Non-hero units always show their name when it is non-empty. Heroes show it only
                // once IsQualityGreater(0) holds, so such a hero with heading "A" gives just "A".
                if ((!unit.IsHero || unit.Quality.IsQualityGreater(0)) && !string.IsNullOrEmpty(unit.Name))
                {
                    if (!string.IsNullOrEmpty(name))
                    {
                        name += "·";
                    }
                    name += unit.Name;
                }
                return name;
            }
            return id.ToString();
        }

        /// <summary>
        /// Prefers the heading and falls back to the name, which may be null or empty. A missing
        /// config gives the id as text.
        /// </summary>
        public string GetUnitTopName(int id)
        {
            UnitConfig unit = UnitConfigCategory.Instance.Get(id);
            if (unit != null)
            {
                if (string.IsNullOrEmpty(unit.Heading))
                {
                    return unit.Name;
                }
                return unit.Heading;
            }
            return id.ToString();
        }

        /// <summary>
        /// Returns the config name, or "" when that name is null. A missing config returns the id
        /// as text, so callers can show the result without a null check.
        /// </summary>
        public string GetName(int id)
        {
            UnitConfig unit = UnitConfigCategory.Instance.Get(id);
            return unit != null ? unit.Name ?? "" : id.ToString();
        }

        #endregion

        #region UnitSkillSite Method
        /// <summary>
        /// Prepares the reflection cache and the lookup type. A three-element object array is also
        /// allocated and stored in m_Args.
        /// </summary>
        private void InitMethod()
        {
            this.m_SkillSiteMethodDict = new Dictionary<int, MethodInfo>();
            this.m_Args = new object[3];
            this.m_Type = this.GetType();
        }

        /// <summary>
        /// Drops the method cache after the base disposal runs. Any later InvokeSkillSite call
        /// would then lock on null.
        /// </summary>
        protected override void OnDisposed()
        {
            base.OnDisposed();
            this.m_SkillSiteMethodDict = null;
        }

        /// <summary>
        /// Resolves "SkillSite_" plus the enum member name, so a member named Land maps to
        /// SkillSite_Land, and calls it on this instance. It returns false only when no method
        /// matches. Any output lands in the LongArray passed inside args.
        /// </summary>
        public bool InvokeSkillSite(SkillSite type, params object[] args)
        {
            int key = (int)type;
            MethodInfo methodInfo;
            lock (m_SkillSiteMethodDict)
            {
                // The lock makes the cache check and insert atomic, so two threads cannot both
                // reflect and write the same key. The invoke itself runs outside the lock.
                if (!this.m_SkillSiteMethodDict.TryGetValue(key, out methodInfo))
                {
                    string methodName = $"SkillSite_{type}";
                    methodInfo = this.m_Type.GetMethod(methodName, CommonUtil.MethodFlag);
                    this.m_SkillSiteMethodDict[key] = methodInfo;
                }
            }
            if (null == methodInfo)
            {
                return false;
            }
            // args are passed straight to MethodInfo.Invoke, so their count and types must match
            // the target. For most site methods that is (LongArray, int, int, SubUnit, bool). A
            // mismatch throws from Invoke rather than returning false.
            methodInfo.Invoke(this, args);
            return true;
        }

        /// <summary>
        /// Appends the ids in one site slot of the camp's unit map. A unit is kept when
        /// fromUnit.CheckCampEnable accepts it, it is enabled or containDead is set, and the
        /// optional predicate passes with value. Ids are appended with no duplicate check.
        /// </summary>
        public void GetSiteUnits(int site, LongArray array, int camp, SubUnit fromUnit, bool containDead, Func<SubUnit, int, bool> func = null, int value = 0)
        {
            var bField = fromUnit.BattleField;
            var siteUnits = bField.BattleUnit.GetUnitsByCamp(camp);
            for (int i = 0; i < siteUnits[site].Length; i++)
            {
                var id = siteUnits[site][i];
                var unit = bField.GetUnit(id);
                // GetUnit's result is passed to CheckCampEnable with no null test, so the site
                // lists are expected to hold only resolvable ids.
                if (fromUnit.CheckCampEnable(unit))
                {
                    if (unit.Enable || containDead)
                    {
                        if (func == null || func.Invoke(unit, value))
                        {
                            array.Add(id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 技能选点 - 地面
        /// </summary>
        private bool SkillSite_Land_Check(SubUnit unit, int value)
        {
            // Used as the FillDead filter, so dead units join Land results only when their
            // UnitData.Site is 1.
            var num = 1;
            return unit.UnitData.Site == num;
        }
        public void SkillSite_Land(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // Land takes site slots 0, 1 and 4 from the live map. With containDead it also adds
            // dead units of the camp whose site is 1.
            GetSiteUnits(0, array, camp, fromUnit, containDead);
            GetSiteUnits(1, array, camp, fromUnit, containDead);
            GetSiteUnits(4, array, camp, fromUnit, containDead);
            SkillSite_FillDead(array, camp, fromUnit.BattleField, containDead, SkillSite_Land_Check);
        }

        /// <summary>
        /// 技能选点 - 空中
        /// </summary>
        private bool SkillSite_Air_Check(SubUnit unit, int value)
        {
            var num = 2;
            return unit.UnitData.Site == num;
        }
        public void SkillSite_Air(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // Air mirrors Land with slot 2 in place of 1, and the dead filter wants site 2.
            GetSiteUnits(0, array, camp, fromUnit, containDead);
            GetSiteUnits(2, array, camp, fromUnit, containDead);
            GetSiteUnits(4, array, camp, fromUnit, containDead);
            SkillSite_FillDead(array, camp, fromUnit.BattleField, containDead, SkillSite_Air_Check);
        }

        /// <summary>
        /// 技能选点 - 全部
        /// </summary>
        public void SkillSite_All(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // Takes slots 0, 1, 2 and 4. Dead units are added with no predicate, so every dead
            // unit of the camp is included when containDead is set.
            GetSiteUnits(0, array, camp, fromUnit, containDead);
            GetSiteUnits(1, array, camp, fromUnit, containDead);
            GetSiteUnits(2, array, camp, fromUnit, containDead);
            GetSiteUnits(4, array, camp, fromUnit, containDead);
            SkillSite_FillDead(array, camp, fromUnit.BattleField, containDead);
        }

        /// <summary>
        /// 技能选点 - 目标
        /// </summary>
        public void SkillSite_Target(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // Picks the unit that the fight component holds as fromUnit's current enemy. The
            // non-short-circuit | gives the same result as || here, because null is tested first
            // by &&.
            var unit = fromUnit.BattleField.FightComponent.GetEnemyUnit(fromUnit.Id);
            if (null != unit && unit.Enable | containDead)
            {
                array.Add(unit.Id);
            }
        }

        /// <summary>
        /// 技能选点 - 自身
        /// </summary>
        public void SkillSite_Self(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            array.Add(fromUnit.Id);
        }

        /// <summary>
        /// 技能选点 - 主城
        /// </summary>
        public void SkillSite_Castle(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // Uses GetCampTeams rather than the ByUnit variant used by the other team-based sites.
            // It adds each castle team's castle SubUnit, without any alive or containDead test.
            var teams = fromUnit.BattleField.GetCampTeams((BattleCamp)camp);
            for (int i = 0; i < teams.Count; i++)
            {
                var teamData = teams[i];
                if (null == teamData) continue;
                if (teamData.IsCastle)
                {
                    var castle = teamData.Castle?.SubUnit; //主战
                    if (null == castle) continue;
                    array.Add(castle.Id);
                }
            }
        }

        /// <summary>
        /// 技能选点 - 部队
        /// </summary>
        public void SkillSite_Army(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            // Expands each castle team's army into its child unit ids. The army must be a PartUnit
            // with a Children list. Children are added whether alive or not, and ids that no
            // longer resolve are skipped.
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp,fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var teamData = teams[i];
                if (null == teamData) continue;
                if (teamData.IsCastle)
                {
                    var army = teamData.Army?.SubUnit as PartUnit;  //部队
                    if (null == army || null == army.Children) continue;
                    int count = army.Children.Count;
                    for (int childIndex = 0; childIndex < count; childIndex++)
                    {
                        var child = bField.GetUnit(army.Children[childIndex]);
                        if (null == child) continue;
                        array.Add(child.Id);
                    }
                }
            }
        }

        /// <summary>
        /// 技能选点 - 兵械
        /// </summary>

        public void SkillSite_Comp(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var teamData = teams[i];
                if (null == teamData) continue;
                if (teamData.IsCastle)
                {
                    // Slot 302 is read as written. The unit found there is added only when its
                    // data has IsAttackComp set.
                    var comp = teamData.GetUnitBySlot(302)?.SubUnit; //攻城器械
                    if (null == comp || !comp.UnitData.IsAttackComp) continue;
                    array.Add(comp.Id);
                }
            }
        }

        /// <summary>
        /// 技能选点 - 英雄
        /// </summary>
        public void SkillSite_Hero(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var teamData = teams[i];
                if (null == teamData) continue;
                if (teamData.IsCastle)
                {
                    // GetBattleHeros returns a LongArray that this caller owns. It is copied into
                    // the result and then disposed, and every team-based site below follows the
                    // same copy-then-dispose pattern.
                    var values = teamData.GetBattleHeros(containDead); //英雄
                    if (null == values) continue;
                    array.AddRange(values, true);
                    values.Dispose();
                }
            }
        }

        /// <summary>
        /// 技能选点 - 落阵
        /// </summary>
        public void SkillSite_Guard(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var teamData = teams[i];
                if (null == teamData) continue;
                if (teamData.IsCastle)
                {
                    // Guards are read with a first argument of 0 and the caller's containDead. The
                    // same call is used by FrontGuard, RailGuard and the physics and magic guard
                    // sites.
                    var values = teamData.GetBattleGuards(0,containDead);
                    if (null == values) continue;
                    array.AddRange(values, true);
                    values.Dispose();
                }
            }
        }
        /// <summary>
        /// 技能选点 - 团长
        /// </summary>
        public void SkillSite_Leader(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var teamData = teams[i];
                if (null == teamData) continue;
                if (teamData.IsCastle)
                {
                    var values = teamData.GetBattleLeaders(containDead);
                    if (null == values) continue;
                    array.AddRange(values, true);
                    values.Dispose();
                }
            }
        }
        /// <summary>
        /// 技能选点 - 大军
        /// </summary>
        public void SkillSite_MainArmy(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var teamData = teams[i];
                if (null == teamData) continue;
                if (teamData.IsCastle)
                {
                    // Unlike SkillSite_Army, this adds the army unit itself and not its children.
                    var army = teamData.Army?.SubUnit;
                    if (null == army) continue;
                    array.Add(army.Id);
                }
            }
        }
        /// <summary>
        /// 技能选点 - 大军/援军
        /// </summary>
        public void SkillSite_ChildArmy(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // A caster that is itself a child army targets only itself. Any other caster falls
            // through to the children of each castle team's army.
            if (null != fromUnit && fromUnit.UnitData.IsChildArmy)
            {
                array.Add(fromUnit.Id);
                return;
            }
            SkillSite_Army(array, battleType, camp, fromUnit, containDead);
        }
        /// <summary>
        /// 技能选点 - 主城与主战
        /// </summary>
        public void SkillSite_CastleTarget(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var teamData = teams[i];
                if (null == teamData) continue;
                if (teamData.IsCastle)
                {
                    var values = teamData.GetBattleCastleTarget(containDead);
                    if (null == values) continue;
                    array.AddRange(values, true);
                    values.Dispose();
                }
            }
        }

        /// <summary>
        /// 技能选点 - 部队 
        /// </summary>
        /// <param name="battleType"></param>
        /// <param name="camp"></param>
        /// <param name="fromUnit"></param>
        /// <param name="containDead"></param>
        public void SkillSite_BottomPart(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var teamData = teams[i];
                if (null == teamData) continue;
                if (teamData.IsCastle)
                {
                    // GetBattleBottom returns a single unit per team, or null, so at most one id
                    // is added for each castle team.
                    var bottom = teamData.GetBattleBottom(containDead); //部队
                    if (null == bottom) continue;
                    array.Add(bottom.Id);
                }
            }
        }

        /// <summary>
        /// 技能选点 - 物理英雄
        /// </summary>                   
        public void SkillSite_PhysicsHero(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var teamData = teams[i];
                if (null == teamData) continue;
                if (teamData.IsCastle)
                {
                    var values = teamData.GetBattleHeros(containDead); //英雄
                    // Heroes are filtered by UnitData.AtkType in GetAtkTypeUnits, which also
                    // disposes the hero list. That is why no Dispose appears here.
                    GetAtkTypeUnits(array, values, AtkType.Physics, fromUnit);
                }
            }
        }


        /// <summary>
        /// 技能选点 - 魔法英雄
        /// </summary>
        public void SkillSite_MagicHero(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var teamData = teams[i];
                if (null == teamData) continue;
                if (teamData.IsCastle)
                {
                    var values = teamData.GetBattleHeros(containDead); //英雄
                    GetAtkTypeUnits(array, values, AtkType.Magic, fromUnit);
                }
            }
        }

        /// <summary>
        /// 技能选点 - 召唤物
        /// </summary>          
        public bool SkillSite_Summon_Check(SubUnit unit, int value)
        {
            // A predicate for GetSiteUnits and FillDead that keeps only units whose data is
            // flagged as summons. value is ignored.
            bool b = unit.UnitData.IsSummon;
            return b;
        }
        public void SkillSite_Summon(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // Summons are searched only in site slots 1 and 2. Dead summons of the camp are added
            // when containDead is set.
            GetSiteUnits(1, array, camp, fromUnit, containDead, SkillSite_Summon_Check);
            GetSiteUnits(2, array, camp, fromUnit, containDead, SkillSite_Summon_Check);
            SkillSite_FillDead(array, camp, fromUnit.BattleField, containDead, SkillSite_Summon_Check);
        }
        /// <summary>
        /// 技能选点 - 地面目标
        /// </summary>
        public void SkillSite_LandTarget(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // Combines summons in slot 1, the leaders of every castle team, and dead summons.
            // Leaders come through SkillSite_Leader, so a summon that is also a leader can appear
            // twice.
            GetSiteUnits(1, array, camp, fromUnit, containDead, SkillSite_Summon_Check);
            SkillSite_Leader(array, battleType, camp, fromUnit, containDead);
            SkillSite_FillDead(array, camp, fromUnit.BattleField, containDead, SkillSite_Summon_Check);
        }
        /// <summary>
        /// 技能选点 - 前排落阵
        /// </summary>
        public void SkillSite_FrontGuard(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            // floor is shared across all teams and rises only. A guard is added only when its
            // Floor is higher than every guard added before it, so list order matters. Guards on
            // floors [1, 1, 2, 3, 2] add the first 1, then 2, then 3, giving three ids.
            int floor = 0;
            for (int i = 0; i < teams.Count; i++)
            {
                var teamData = teams[i];
                if (null == teamData) continue;
                if (teamData.IsCastle)
                {
                    var values = teamData.GetBattleGuards(0,containDead); 
                    if (null == values) continue;
                    for (int j = 0; j < values.Count; j++)
                    {
                        var guard = bField.GetUnit(values[j]);
                        if (null == guard) continue;
                        if (guard.UnitData.Floor > floor)
                        {
                            floor = guard.UnitData.Floor;
                            array.Add(values[j]);
                        }
                    }
                    values.Dispose();
                }
            }
        }

        private void SkillSite_RailGuard(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            // Mirror of FrontGuard. It walks each guard list backwards from 99 and adds a guard
            // only when its floor is lower than any seen so far. Floors [1, 1, 2, 3, 2], read from
            // the end, add 2 and then 1.
            int floor = 99;
            for (int i = 0; i < teams.Count; i++)
            {
                var teamData = teams[i];
                if (null == teamData) continue;
                if (teamData.IsCastle)
                {
                    var values = teamData.GetBattleGuards(0,containDead);
                    if (null == values) continue;
                    for (int j = values.Count - 1; j >= 0; j--)
                    {
                        var guard = bField.GetUnit(values[j]);
                        if (null == guard) continue;
                        if (guard.UnitData.Floor < floor)
                        {
                            floor = guard.UnitData.Floor;
                            array.Add(values[j]);
                        }
                    }
                    values.Dispose();
                }
            }
        }


        /// <summary>
        /// 技能选点 - 物理落阵
        /// </summary>                   
        public void SkillSite_PhysicsGuard(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var teamData = teams[i];
                if (null == teamData) continue;
                if (teamData.IsCastle)
                {
                    var values = teamData.GetBattleGuards(0,containDead);
                    GetAtkTypeUnits(array, values, AtkType.Physics, fromUnit);
                }
            }
        }

        /// <summary>
        /// 技能选点 - 魔法落阵
        /// </summary>
        public void SkillSite_MagicGuard(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var teamData = teams[i];
                if (null == teamData) continue;
                if (teamData.IsCastle)
                {
                    var values = teamData.GetBattleGuards(0,containDead);
                    GetAtkTypeUnits(array, values, AtkType.Magic, fromUnit);
                }
            }
        }

        /// <summary>
        /// Keeps ids from longArray whose UnitData.AtkType matches, then disposes longArray. This
        /// helper takes ownership of the list it is given, but a null list returns at once.
        /// </summary>
        private void GetAtkTypeUnits(LongArray array, LongArray longArray, AtkType atkType, SubUnit fromUnit)
        {
            if (null == longArray) return;
            for (int i = 0; i < longArray.Count; i++)
            {
                var unit = fromUnit.BattleField.GetUnit(longArray[i]);
                if (unit != null && unit.UnitData.AtkType == atkType)
                {
                    array.Add(longArray[i]);
                }
            }
            longArray.Dispose();
        }

        /// <summary>
        /// 技能选点 - 单位 - 无种族
        /// </summary>                                     
        public void SkillSite_FloorNone(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // UnitRace.None acts as a wildcard in GetSkillSite_FloorRace, so this site takes every
            // live unit, or dead ones too with containDead, on the caster's floor.
            GetSkillSite_FloorRace(array, camp, fromUnit, containDead, UnitRace.None);
        }


        /// <summary>
        /// 技能选点 - 单位 - 仙灵
        /// </summary>                                     
        public void SkillSite_FloorDemigod(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_FloorRace(array, camp, fromUnit, containDead, UnitRace.Demigod);
        }

        /// <summary>
        /// 技能选点 - 单位 - 人族
        /// </summary>                                     
        public void SkillSite_FloorHuman(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_FloorRace(array, camp, fromUnit, containDead, UnitRace.Human);
        }

        /// <summary>
        /// 技能选点 - 单位 - 魔族
        /// </summary>                                     
        public void SkillSite_FloorDemon(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_FloorRace(array, camp, fromUnit, containDead, UnitRace.Demon);
        }

        /// <summary>
        /// 技能选点 - 单位 - 妖族
        /// </summary>                                     
        public void SkillSite_FloorElf(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_FloorRace(array, camp, fromUnit, containDead, UnitRace.Elf);
        }

        /// <summary>
        /// 技能选点 - 单位 - 暗夜
        /// </summary>                                     
        public void SkillSite_FloorDarkin(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_FloorRace(array, camp, fromUnit, containDead, UnitRace.Darkin);
        }

        /// <summary>
        /// 技能选点 - 单位 - 机械
        /// </summary>                                     
        public void SkillSite_FloorMachinery(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_FloorRace(array, camp, fromUnit, containDead, UnitRace.Machinery);
        }

        /// <summary>
        /// 技能选点 - 单位 - 异界
        /// </summary>                                     
        public void SkillSite_FloorOtherWorld(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_FloorRace(array, camp, fromUnit, containDead, UnitRace.OtherWorld);
        }

        /// <summary>
        /// 技能选点 - 单位 - 最前方
        /// </summary>                                     
        public void SkillSite_FloorFront(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            // Picks the single unit with the smallest Column on the caster's floor, across all
            // castle teams. The search starts at 99, so only columns below 99 qualify, and on a
            // tie the first one found is kept.
            var floor = fromUnit.UnitData.Floor;
            var column = 99;
            SubUnit targetUnit = null;
            for (int i = 0; i < teams.Count; i++)
            {
                var team = teams[i];
                if (team == null)
                {
                    continue;
                }
                if (!team.IsCastle)
                {
                    continue;
                }
                var floorUnit = team.GetFloorUnits(floor);
                for (int j = 0; j < floorUnit.Count; j++)
                {
                    var guard = bField.GetUnit(floorUnit[j]);
                    if (null == guard)
                    {
                        continue;
                    }
                    if ((guard.IsDie == false || containDead) && column > guard.UnitData.Column)
                    {
                        column = guard.UnitData.Column;
                        targetUnit = guard;
                    }
                }
            }
            if (null != targetUnit)
            {
                array.Add(targetUnit.Id);
            }
        }

        /// <summary>
        /// 技能选点 - 单位 - 最后方
        /// </summary>                                     
        public void SkillSite_FloorRail(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            var floor = fromUnit.UnitData.Floor;
            // Picks the unit with the largest Column on the caster's floor. Starting from 0 means
            // a unit must be in column 1 or higher to qualify, and ties keep the first one found.
            var column = 0;
            SubUnit targetUnit = null;
            for (int i = 0; i < teams.Count; i++)
            {
                var team = teams[i];
                if (team == null)
                {
                    continue;
                }
                if (!team.IsCastle)
                {
                    continue;
                }
                var floorUnit = team.GetFloorUnits(floor);
                for (int j = 0; j < floorUnit.Count; j++)
                {
                    var guard = bField.GetUnit(floorUnit[j]);
                    if (null == guard)
                    {
                        continue;
                    }
                    if ((guard.IsDie == false || containDead) && column < guard.UnitData.Column)
                    {
                        column = guard.UnitData.Column;
                        targetUnit = guard;
                    }
                }
            }
            if (null != targetUnit)
            {
                array.Add(targetUnit.Id);
            }
        }


        /// <summary>
        /// 技能选点 - 单位 - 灵界
        /// </summary>                                     
        public void SkillSite_FloorSpiritRealm(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_FloorRace(array, camp, fromUnit, containDead, UnitRace.SpiritRealm);
        }


        /// <summary>
        /// Reads each castle team's units on the caster's own Floor and keeps those alive, or dead
        /// with containDead, whose race matches. None matches any race.
        /// </summary>
        public void GetSkillSite_FloorRace(LongArray array, int camp, SubUnit fromUnit, bool containDead, UnitRace targetRace)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            var floor = fromUnit.UnitData.Floor;
            for (int i = 0; i < teams.Count; i++)
            {
                var team = teams[i];
                if (team == null)
                {
                    continue;
                }
                if (!team.IsCastle)
                {
                    continue;
                }
                var floorUnit = team.GetFloorUnits(floor);
                for (int j = 0; j < floorUnit.Count; j++)
                {
                    var guard = bField.GetUnit(floorUnit[j]);
                    if (null == guard)
                    {
                        continue;
                    }
                    if ((guard.IsDie == false || containDead) && (targetRace == UnitRace.None || guard.UnitData.Race == targetRace))
                    {
                        array.Add(guard.Id);
                    }

                }

            }
        }

        /// <summary>
        /// 技能选点 - hero - 仙灵
        /// </summary>                                     
        public void SkillSite_Demigod(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Race(array, camp, fromUnit, containDead, UnitRace.Demigod);
        }


        /// <summary>
        /// 技能选点 - hero - 人族
        /// </summary>                                     
        public void SkillSite_Human(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Race(array, camp, fromUnit, containDead, UnitRace.Human);
        }

        /// <summary>
        /// 技能选点 - hero - 魔族
        /// </summary>                                     
        public void SkillSite_Demon(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Race(array, camp, fromUnit, containDead, UnitRace.Demon);
        }

        /// <summary>
        /// 技能选点 - hero - 妖族
        /// </summary>                                     
        public void SkillSite_Elf(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Race(array, camp, fromUnit, containDead, UnitRace.Elf);
        }

        /// <summary>
        /// 技能选点 - hero - 暗夜
        /// </summary>                                     
        public void SkillSite_Darkin(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Race(array, camp, fromUnit, containDead, UnitRace.Darkin);
        }

        /// <summary>
        /// 技能选点 - hero - 机械
        /// </summary>                                     
        public void SkillSite_Machinery(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Race(array, camp, fromUnit, containDead, UnitRace.Machinery);
        }

        /// <summary>
        /// 技能选点 - hero - 异界
        /// </summary>                                     
        public void SkillSite_OtherWorld(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Race(array, camp, fromUnit, containDead, UnitRace.OtherWorld);
        }

        /// <summary>
        /// 技能选点 - hero - 灵界
        /// </summary>                                     
        public void SkillSite_SpiritRealm(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Race(array, camp, fromUnit, containDead, UnitRace.SpiritRealm);
        }

        /// <summary>
        /// Filters each castle team's heroes by exact race. Unlike the floor variant there is no
        /// None wildcard, and each hero list is disposed after use.
        /// </summary>
        public void GetSkillSite_Race(LongArray array, int camp, SubUnit fromUnit, bool containDead, UnitRace targetRace)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var team = teams[i];
                if (null == team)
                {
                    continue;
                }
                if (!team.IsCastle)
                {
                    continue;
                }
                var values = team.GetBattleHeros(containDead);

                for (int j = 0; j < values.Count; j++)
                {
                    var unit = bField.GetUnit(values[j]);
                    if (null == unit)
                    {
                        continue;
                    }
                    if ((unit.IsDie == false || containDead) && unit.UnitData.Race == targetRace)
                    {
                        array.Add(unit.Id);
                    }
                }
                values.Dispose();
            }
        }




        /// <summary>
        /// 技能选点 - hero - 召唤
        /// </summary>                                     
        public void SkillSite_Summoner(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Job(array, camp, fromUnit, containDead, 1);
        }

        /// <summary>
        /// 技能选点 - hero - 法师
        /// </summary>                                     
        public void SkillSite_Mage(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Job(array, camp, fromUnit, containDead, 2);
        }

        /// <summary>
        /// 技能选点 - hero - 弓箭手
        /// </summary>                                     
        public void SkillSite_Archer(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Job(array, camp, fromUnit, containDead, 3);
        }

        /// <summary>
        /// 技能选点 - hero - 守护
        /// </summary>                                     
        public void SkillSite_Guardian(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Job(array, camp, fromUnit, containDead, 4);
        }


        /// <summary>
        /// Compares the unit's UnitJob as an int with the targetJob passed by the SkillSite_
        /// wrappers above. The hero list is filtered and then disposed.
        /// </summary>
        public void GetSkillSite_Job(LongArray array, int camp, SubUnit fromUnit, bool containDead, int targetJob)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var team = teams[i];
                if (null == team)
                {
                    continue;
                }
                if (!team.IsCastle)
                {
                    continue;
                }
                var values = team.GetBattleHeros(containDead);

                for (int j = 0; j < values.Count; j++)
                {
                    var unit = bField.GetUnit(values[j]);
                    if (null == unit)
                    {
                        continue;
                    }
                    if ((unit.IsDie == false || containDead) && (int)unit.UnitData.UnitJob == targetJob)
                    {
                        array.Add(unit.Id);
                    }

                }
                values.Dispose();
            }
        }

        /// <summary>
        /// 技能选点 - hero - 1排
        /// </summary>                                     
        public void SkillSite_FloorOne(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Floor(array, camp, fromUnit, containDead, 1);
        }

        /// <summary>
        /// 技能选点 - hero - 2排
        /// </summary>                                     
        public void SkillSite_FloorTwo(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Floor(array, camp, fromUnit, containDead, 2);
        }

        /// <summary>
        /// 技能选点 - hero - 3排
        /// </summary>                                     
        public void SkillSite_FloorThree(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Floor(array, camp, fromUnit, containDead, 3);
        }

        public void GetSkillSite_Floor(LongArray array, int camp, SubUnit fromUnit, bool containDead, int targetFloor)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var team = teams[i];
                if (null == team)
                {
                    continue;
                }
                if (!team.IsCastle)
                {
                    continue;
                }
                // The team writes straight into array, filtering by floor number and containDead
                // on its own side.
                team.GetBattleFloorUnits(targetFloor, containDead, array);


            }
        }


        /// <summary>
        /// 技能选点 - 单位 - 1列
        /// </summary>                                     
        public void SkillSite_ColumnOne(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Column(array, camp, fromUnit, containDead, 1);
        }

        /// <summary>
        /// 技能选点 - 单位 - 2列
        /// </summary>                                     
        public void SkillSite_ColumnTwo(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Column(array, camp, fromUnit, containDead, 2);
        }

        /// <summary>
        /// 技能选点 - 单位 - 3列
        /// </summary>                                     
        public void SkillSite_ColumnThree(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_Column(array, camp, fromUnit, containDead, 3);
        }


        public void GetSkillSite_Column(LongArray array, int camp, SubUnit fromUnit, bool containDead, int targetColumn)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var team = teams[i];
                if (null == team)
                {
                    continue;
                }
                if (!team.IsCastle)
                {
                    continue;
                }
                // As with floors, the team appends its units in the given column directly into
                // array.
                team.GetBattleColumnUnits(targetColumn, containDead, array);
            }
        }

        /// <summary>
        /// 技能选点 - hero - 1排
        /// </summary>                                     
        public void SkillSite_RealFloor1(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_RealFloor(array, camp, fromUnit, containDead, 1);
        }

        /// <summary>
        /// 技能选点 - hero - 2排
        /// </summary>                                     
        public void SkillSite_RealFloor2(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_RealFloor(array, camp, fromUnit, containDead, 2);
        }

        /// <summary>
        /// 技能选点 - hero - 3排
        /// </summary>                                     
        public void SkillSite_RealFloor3(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            GetSkillSite_RealFloor(array, camp, fromUnit, containDead, 3);
        }

        /// <summary>
        /// 技能选点 - 真正后方
        /// </summary>       
        private bool SkillSite_RealFloor_Check(SubUnit unit, int value)
        {
            return unit.BattleUnitData.RealFloor == value;
        }
    
        public void GetSkillSite_RealFloor(LongArray array, int camp, SubUnit fromUnit, bool containDead, int targetRealFloor)
        {

        
            var bField = fromUnit.BattleField;
            // Site slots 0 and 4 are always included, whatever the target. Slot 1 joins only when
            // targetRealFloor is 1.
            GetSiteUnits(0, array, camp, fromUnit, containDead);
            GetSiteUnits(4, array, camp, fromUnit, containDead);

            if (targetRealFloor == 1) GetSiteUnits(1, array, camp, fromUnit, containDead);

            var unitMap = fromUnit.BattleField.BattleUnit.GetUnitsByCamp(camp);
            // Slot 2 is filtered by BattleUnitData.RealFloor, after the same camp and alive checks
            // that GetSiteUnits applies. Dead units with that RealFloor are then added through
            // FillDead.
            var units = unitMap[2];
            for (int j = 0; j < units.Count; j++)
            {
                var id = units[j];
                var unit = bField.GetUnit(id);
                if (!fromUnit.CheckCampEnable(unit)) continue;
                if (!unit.Enable && !containDead) continue;

                if (unit.BattleUnitData.RealFloor == targetRealFloor)
                {
                    array.Add(id);
                }
            }
            SkillSite_FillDead(array, camp, fromUnit.BattleField, containDead, SkillSite_RealFloor_Check, targetRealFloor);
        }

        /// <summary>
        /// 技能选点 - hero - 已死亡
        /// </summary>                                     
        public void SkillSite_DeadHero(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var team = teams[i];
                if (null == team)
                {
                    continue;
                }
                if (!team.IsCastle)
                {
                    continue;
                }
                // Heroes are fetched with dead ones included, and only the dead are kept. The
                // caller's containDead is not used by this site.
                var values = team.GetBattleHeros(true);

                for (int j = 0; j < values.Count; j++)
                {
                    var unit = fromUnit.BattleField.GetUnit(values[j]);
                    if (null == unit)
                    {
                        continue;
                    }
                    if (unit.IsDie)
                    {
                        array.Add(unit.Id);
                    }
                }
                values.Dispose();
            }
        }

        /// <summary>
        /// 技能选点 - 英雄和盔甲
        /// </summary>                                     
        public void SkillSite_HeroAndArmor(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var teamData = teams[i];
                if (null == teamData) continue;
                if (teamData.IsCastle)
                {
                    var values = teamData.GetBattleHeros(containDead); //英雄
                    if (null != values)
                    {
                        array.AddRange(values, true);
                        values.Dispose();
                    }

                    // Adds each castle team's bottom unit after its heroes, so heroes come first
                    // in the result for each team.
                    var bottom = teamData.GetBattleBottom(containDead); //部队
                    if (null != bottom)
                    {
                        array.Add(bottom.Id);
                    }
                }
            }
        }

        /// <summary>
        /// 技能选点 - 物理
        /// </summary>          
        public void SkillSite_Physics(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var siteUnits = bField.BattleUnit.GetUnitsByCamp(camp);
            // Walks every slot in BattleUnitComponent.UnitSites and keeps units whose RefData
            // attack type is Physics. Unlike GetSiteUnits, there is no CheckCampEnable test.
            for (int j = 0; j < BattleUnitComponent.UnitSites.Length; j++)
            {
                var siteListData = siteUnits[BattleUnitComponent.UnitSites[j]];
                for (int i = 0; i < siteListData.Length; i++)
                {
                    var id = siteListData[i];
                    var unit = bField.GetUnit(id);
                    if (unit.Enable || containDead)
                    {
                        if (unit.RefData.AtkType == AtkType.Physics)
                        {
                            array.Add(id);
                        }
                    }
                }
            }

            // With containDead, the dead list is scanned too, filtering only on IsDie and attack
            // type.
            if (containDead)
            {
                var dieUnitArray = bField.BattleUnit.DieUnitArray;
                if (null != dieUnitArray)
                {
                    for (int i = 0; i < dieUnitArray.Count; i++)
                    {
                        var id = dieUnitArray[i];
                        var unit = bField.GetUnit(id);
                        if (unit.IsDie && unit.RefData.AtkType == AtkType.Physics)
                        {
                            array.Add(id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 技能选点 - 魔法
        /// </summary>
        public void SkillSite_Magic(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // Same scan as SkillSite_Physics, but the kept attack type is Magic.
            var bField = fromUnit.BattleField;
            var siteUnits = bField.BattleUnit.GetUnitsByCamp(camp);
            for (int j = 0; j < BattleUnitComponent.UnitSites.Length; j++)
            {
                var siteListData = siteUnits[BattleUnitComponent.UnitSites[j]];
                for (int i = 0; i < siteListData.Length; i++)
                {
                    var id = siteListData[i];
                    var unit = bField.GetUnit(id);
                    if (unit.Enable || containDead)
                    {
                        if (unit.RefData.AtkType == AtkType.Magic)
                        {
                            array.Add(id);
                        }
                    }
                }
            }

            if (containDead)
            {
                var dieUnitArray = bField.BattleUnit.DieUnitArray;
                if (null != dieUnitArray)
                {
                    for (int i = 0; i < dieUnitArray.Count; i++)
                    {
                        var id = dieUnitArray[i];
                        var unit = bField.GetUnit(id);
                        if (unit.IsDie && unit.RefData.AtkType == AtkType.Magic)
                        {
                            array.Add(id);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///  技能选点 - 同一单位
        /// </summary>
        public void SkillSite_AllSameUnit(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // Collects every unit in the camp that has the caster's own UnitId, the caster itself
            // included if it passes the filters.
            GetAllUnit((BattleCamp)camp, fromUnit, containDead, fromUnit.UnitId, array);
        }

        private bool SkillSite_AllUnit_Check(SubUnit unit, int value)
        {
            return unit.UnitId == value;
        }
        /// <summary>
        /// Matches units by unitId or by any id in unitIds, across all site slots and then the dead
        /// list when containDead is set. The array is created only when the first match is found. A
        /// caller passing null gets null back when nothing matched, and must dispose a created
        /// array.
        /// </summary>
        public LongArray GetAllUnit(BattleCamp camp, SubUnit fromUnit, bool containDead, int unitId, LongArray array = null, List<int> unitIds = null)
        {
            var bField = fromUnit.BattleField;
            var siteUnits = bField.BattleUnit.GetUnitsByCamp(camp);
            for (int j = 0; j < BattleUnitComponent.UnitSites.Length; j++)
            {
                var id = BattleUnitComponent.UnitSites[j];
                var siteListData = siteUnits[id];
                for (int i = 0; i < siteListData.Length; i++)
                {
                    var tId = siteListData[i];
                    var unit = bField.GetUnit(tId);
                    if (fromUnit.CheckCampEnable(unit))
                    {
                        if (unit.Enable || containDead)
                        {
                            if (unit.UnitId == unitId || (unitIds != null && unitIds.Contains(unit.UnitId)))
                            {
                                if (null == array)
                                {
                                    array = LongArray.Create(8);
                                }
                                array.Add(tId);
                            }

                        }
                    }
                }
            }
            if (containDead)
            {
                var dieUnitArray = bField.BattleUnit.DieUnitArray;
                if (null != dieUnitArray)
                {
                    for (int i = 0; i < dieUnitArray.Count; i++)
                    {
                        var tId = dieUnitArray[i];
                        var unit = bField.GetUnit(tId);
                        if (fromUnit.CheckCampEnable(unit))
                        {
                            if (unit.IsDie)
                            {
                                if (unit.UnitId == unitId || (unitIds != null && unitIds.Contains(unit.UnitId)))
                                {
                                    if (null == array)
                                    {
                                        array = LongArray.Create(8);
                                    }
                                    array.Add(tId);
                                }
                            }
                        }
                    }
                }
            }
            return array;
        }

        /// <summary>
        ///  技能选点 - 主人
        /// </summary>
        public void SkillSite_Master(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // Only summons have a master. Any other caster adds nothing.
            if (!fromUnit.IsSummon)
            {
                return;
            }
            var bField = fromUnit.BattleField;
            var unit = bField.GetUnit(fromUnit.MasterID);
            if (unit != null && (unit.IsDie == false || containDead))
            {
                array.Add(fromUnit.MasterID);
            }
        }

        /// <summary>
        /// 技能选点 - 目标相关
        /// </summary>                                     
        public void SkillSite_FightUnits(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
           
            var bField = fromUnit.BattleField;
            // The current enemy is added first, unless it cannot be selected. The loop later skips
            // it so it is not added twice.
            var targetUnitId = bField.FightComponent.GetEnemyUnitId(fromUnit.Id, false);
            var targetUnit = bField.GetUnit(targetUnitId, false);
            if (null != targetUnit && !targetUnit.CantSelected)
            {
                array.Add(targetUnitId);
            }

            var atkArea = fromUnit.UnitData.AtkArea;
            // Each other fight member is added when it is selectable and within atkArea. Guards
            // are skipped while their team still has a battle bottom.
            var memberInfo = bField.FightComponent.GetFightInfos(fromUnit.Id);
            for (int i = 0; i < memberInfo.Count; i++)
            {
                if (fromUnit.IsDie)
                {
                    break;
                }
                var unit = bField.GetUnit(memberInfo[i]);
                if (targetUnit == unit || null == unit || unit.CantSelected) continue;
                if (unit.IsGuard && unit.TeamData.ExistBattleBottom()) continue;
                // When both the caster and the member are castle units, CastleAtkArea is added to
                // the range before the distance test.
                if (fromUnit.UnitData.IsCastleUnit && unit.IsCastleUnit)
                {
                    atkArea += GlobalConstant.CastleAtkArea;
                }
                // A member out of range is still kept when the caster is a castle unit and the
                // battlefield ignores distance.
                if (!(FixHelper.GetArea(unit.Position, fromUnit.Position) < atkArea) && (!fromUnit.IsCastleUnit || !bField.IgnoreDistance)) continue;
                array.Add(memberInfo[i]);
            }
            // GetFightInfos must be paired with this release. The early break on a dead caster
            // only leaves the loop, so the release still runs.
            bField.FightComponent.ReleaseFightInfos(fromUnit.Id);
        }

        /// <summary>
        /// 技能选点 - 团同槽位
        /// </summary>                                     
        public void SkillSite_SameSlot(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // Slot 0 or less means the caster has no slot, so there is nothing to match. Otherwise
            // each castle team's unit in the same slot is added if it is alive or containDead is
            // set.
            var slot = fromUnit.UnitData.Slot;
            if (slot <= 0)
            {
                return;
            }
            var bField = fromUnit.BattleField;
            var teams = bField.GetCampTeamsByUnit((BattleCamp)camp, fromUnit);
            for (int i = 0; i < teams.Count; i++)
            {
                var teamData = teams[i];
                if (null == teamData) continue;
                if (teamData.IsCastle)
                {
                    var values = teamData.GetUnitBySlot(slot)?.SubUnit;
                    if (null == values) continue;
                    if (values.Enable || containDead)
                    {
                        array.Add(values.Id);
                    }
                }
            }
        }


        /// <summary>
        ///  技能选点 - 主人目标
        /// </summary>
        public void SkillSite_MasterTarget(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // Targets the master's current enemy. The master must be alive, or containDead set,
            // and the enemy must be enabled, or containDead set.
            if (!fromUnit.IsSummon)
            {
                return;
            }
            var bField = fromUnit.BattleField;
            var master = bField.GetUnit(fromUnit.MasterID);
            if (null != master && (master.IsDie == false || containDead))
            {
                var unit = bField.FightComponent.GetEnemyUnit(master.Id);
                if (null != unit && (unit.Enable || containDead))
                {
                    array.Add(unit.Id);
                }
            }
        }

        /// <summary>
        /// 技能选点 - 自己的召唤物（在攻击时瞬发的召唤物也包含）
        /// </summary>
        public void SkillSite_SelfSummons(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // A summon skill's list is refreshed before it is copied, so the copy reflects the
            // skill's current summons. containDead is not used here.
            var list = fromUnit.SkillComponent?.SkillDatas;
            if (null != list)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    var item = list[i];
                    if (item.Config.SkillType == SkillType.Summon && null != item.SummonUnit)
                    {
                        item.RefreshSummon();
                        array.AddRange(item.SummonUnit, true);
                    }
                }
            }
        }

        /// <summary>
        /// 技能选点 - 匹配位置的敌方
        /// </summary>                                     
        public void SkillSite_MathSiteEnemy(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            var bField = fromUnit.BattleField;
            var siteUnits = bField.BattleUnit.GetUnitsByCamp(camp);
            for (int j = 0; j < BattleUnitComponent.UnitSites.Length; j++)
            {
                var siteListData = siteUnits[BattleUnitComponent.UnitSites[j]];
                for (int i = 0; i < siteListData.Length; i++)
                {
                    var id = siteListData[i];
                    var unit = bField.GetUnit(id);
                    // Keeps attack-capable units that pass the camp check and the alive test, and
                    // whose SkillSite the caster's UnitData.MatchSite accepts.
                    if (unit?.UnitData != null &&  unit.UnitData.CanAttack &&  fromUnit.CheckCampEnable(unit) && (unit.Enable || containDead))
                    {
                        if (fromUnit.UnitData.MatchSite(unit.UnitData.SkillSite))
                        {
                            if (null == array)
                            {
                                array = LongArray.Create(8);
                            }
                            array.Add(id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 技能选点 - 自己 - 自己的召唤物
        /// </summary>
        public void SkillSite_SelfAndSummon(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // The caster's own id comes first, followed by its summons.
            SkillSite_Self(array, battleType, camp, fromUnit, containDead);
            SkillSite_SelfSummons(array, battleType, camp, fromUnit, containDead);
        }

        /// <summary>
        /// 技能选点 - 绑定的目标
        /// </summary>
        public void SkillSite_BindUnit(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // BindId is read from the caster's BattleData. 0 or less means nothing is bound.
            var bindId = fromUnit.BattleData.QueryLong("BindId");
            if (bindId > 0)
            {
                var unit = fromUnit.BattleField.GetUnit(bindId, false);
                if (null != unit && (unit.Enable || containDead))
                {
                    array.Add(unit.Id);
                }
            }
        }

        /// <summary>
        /// 技能选点 - 自己和绑定的目标
        /// </summary>
        public void SkillSite_SelfAndBindUnit(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            if (null != fromUnit)
            {
                SkillSite_Self(array, battleType, camp, fromUnit,containDead);
                SkillSite_BindUnit(array, battleType, camp, fromUnit, containDead);
            }
        }

        /// <summary>
        /// 技能选点 - 技能绑定的目标（SkillData内部使用）
        /// </summary>
        public void SkillSite_SkillBindUnit(LongArray array, int battleType, int camp, SubUnit fromUnit, bool containDead)
        {
            // TempSkillBindId names the skill, and its bound unit lives under "SkillBindId" plus
            // that id. For example, skill 305 reads the key "SkillBindId305".
            var skillId = fromUnit.BattleData.QueryInt("TempSkillBindId");
            if (skillId <= 0)
            {
                return;
            }
            var bindId = fromUnit.BattleData.QueryLong("SkillBindId" + skillId);
            if (bindId > 0)
            {
                var unit = fromUnit.BattleField.GetUnit(bindId, false);
                if (null != unit && (unit.Enable || containDead))
                {
                    array.Add(unit.Id);
                }
            }
        }

        #endregion

        /// <summary>
        /// Adds dead units of the given camp that pass the optional predicate, and does nothing
        /// unless containDead is set. Camp is compared as a raw int with BattleCamp, and
        /// CheckCampEnable is not applied.
        /// </summary>
        public void SkillSite_FillDead(LongArray array, int camp, BaseBattleField battleField, bool containDead, Func<SubUnit, int, bool> func = null, int value = 0)
        {
            if ( !containDead ) return;
            var deadIdArray  = battleField.BattleUnit.DieUnitArray;
            if(deadIdArray != null)
            {
                for (int i = 0; i < deadIdArray.Count; i++)
                {
                    var id = deadIdArray[i];
                    var unit = battleField.GetUnit(id);

                    if ( !(unit != null && unit.IsDie && (int)unit.BattleCamp == camp) ) continue;
                    if (func == null || func.Invoke(unit, value))
                    {
                        if (null == array)
                        {
                            array = LongArray.Create(8);
                        }
                        array.Add(id);
                    }
                }
            }
           
        }

        #region DData获取真实目标值

        /// <summary>
        /// 获取配置的真实值
        /// </summary>
        /// <param name="unitData"></param>
        /// <param name="configValue">配置值</param>
        /// <param name="percent">是否百分比0-1f 默认为true</param>
        /// <returns></returns>
        public Fix64 GetRealValue(UnitData unitData, Fix64 configValue, UnitSkillConfig skillConfig = null,bool percent = true)
        {
            // Zero returns at once. Values whose magnitude is at least 99000 are read as
            // references: the offset past 99000 selects a source, and the sign is carried over.
            // Smaller values are returned unchanged, with no percent division.
            if(configValue == Fix64.zero)
            {
                return Fix64.zero;
            }
            Fix64 value = configValue;
            Fix64 intValue = Fix64.Abs(value);
            if (intValue >= 99000 && unitData != null)
            {
                // Example: -99012 gives type 12 and sign -1. It takes the negated GetLong of
                // attribute 12, and then divides by 100 when percent is set.
                int type = intValue.int_value - 99000;
                int positiveAndNegative = value > 0 ? 1 : -1;
                // Offsets 200 to 226 read a skill attribute, and do so only when skillConfig is
                // given. Offsets below 50 read a long attribute, and 50 to 199 a double. Offsets
                // of 227 or more, or a skill offset with no config, keep the raw number.
                if (type < 227)
                {
                    if (type >= 200)
                    {
                        if (skillConfig != null)
                        {
                            value = SingleComponent<SkillHelper>.Instance.GetSkillAttrValue(skillConfig, (UnitAttribute)type, unitData.SkillUp);
                            value *= positiveAndNegative;
                        }
                    }
                    else
                    {
                        if(type < 50)
                        {
                            value = Fix64.New((int)unitData.GetLong((UnitAttribute)type) * positiveAndNegative);
                        }
                        else
                        {
                            value = unitData.GetDouble((UnitAttribute)type) * positiveAndNegative;
                        }
                    }
                }
                // The divide by 100 applies to every reference value, including one that kept its
                // raw number.
                if (percent)
                {
                    value /= Fix64.hundred;
                }
            }
            return value;
        }


        /// <summary>
        /// Integer form of the same decoding, but with no percent division. When skillConfig is
        /// null, offsets of 200 or more fall through to the GetDouble branch instead of keeping the
        /// raw value.
        /// </summary>
        private int GetRealValue(UnitData unitData, int value, UnitSkillConfig skillConfig)
        {
            if (value == 0)
            {
                return 0;
            }
            float intValue = Mathf.Abs(value);
            if (intValue >= 99000f)
            {
                int type = (int)(intValue - 99000f);
                int positiveAndNegative = value > 0 ? 1 : -1;
                if (type < 227)
                {
                    if (skillConfig != null && type >= 200)
                    {
                        value = SingleComponent<SkillHelper>.Instance.GetSkillAttrValue(skillConfig, (UnitAttribute)type, unitData.SkillUp).int_value;
                        value *= positiveAndNegative;
                    }
                    else if (type < 50)
                    {
                        value = (int)unitData.GetLong((UnitAttribute)type) * positiveAndNegative;
                    }
                    else
                    {
                        value = unitData.GetDouble((UnitAttribute)type).int_value * positiveAndNegative;
                    }
                }
            }
            return value;
        }
        #endregion

        /// <summary>
        /// 属性取值 - 技能取值
        /// </summary>
        public void Feature_RefOther(BattleData bData, long attribType, UnitData unitData, DData other, UnitSkillConfig skillConfig)
        {
            // Forwards with a multiplier of one, so config values are applied unscaled.
            Feature_RefOther(bData, attribType, unitData, other, skillConfig, Fix64.one);
        }
        public void Feature_RefOther(BattleData bData, long attribType, UnitData unitData, DData other, UnitSkillConfig skillConfig, Fix64 percent)
        {
            // An empty DData or a BattleData with no Groups does nothing.
            if (null == other || other.Count == 0 || null == bData.Groups)
            {
                return;
            }
            // A zero attribType gets a key built from 100 and the skill id, and that group is
            // cleared. Repeated calls then replace the skill's attributes instead of stacking
            // them, and skillConfig must be non-null on this path.
            if (attribType == 0)
            {
                attribType = AttrType.BuildKey(100, skillConfig.Id);
                bData.Groups.Clear(attribType);
            }
            foreach (var key in other.Keys)
            {
                if (key == "Array") continue;



                BattleData bdGroup = bData;
                // Each value is decoded without the percent division and then scaled by percent.
                var value = percent * GetRealValue(unitData, other.QueryFix64(key), skillConfig, false);
                // Hatred is added to the unit's own BattleData, not to bData. Keys unknown to
                // GlobalAttrHelper are stored on the unit as plain values, and known keys go into
                // bData's attribType group.
                if (key == "Hatred")   //单独处理仇恨
                {
                    unitData.BattleData.Hatred += value.int_value;
                }
                else if (!SingleComponent<GlobalAttrHelper>.Instance.ExistKey(key))
                {
                    unitData.BattleData.SetOther(key, value);
                }
                else
                {
                    SingleComponent<GlobalAttrHelper>.Instance.Invoke(bdGroup, key, value, attribType);
                }
            }

            // The Array entry holds lists read as (subId, value) pairs. For example, [3, 20, 5,
            // 40] applies 20 to sub-id 3 and 40 to sub-id 5. A trailing unpaired entry is dropped.
            var array = other.QueryData("Array");
            if (null != array && array.Count > 0)
            {
                foreach (var key in array.Keys)
                {
                    var values = array.QueryFix64Array(key, false);
                    if (null == values) continue;
                    if (!SingleComponent<GlobalAttrHelper>.Instance.ExistKey(key))
                    {
                        unitData.BattleData.SetOther(key, values);
                        continue;
                    }
                    for (int i = 0; i < values.Length; i += 2)
                    {
                        if (i == values.Length - 1) break;
                        SingleComponent<GlobalAttrHelper>.Instance.Invoke(bData, key, values[i].int_value, percent * GetRealValue(unitData, values[i + 1], skillConfig, false), attribType);
                    }
                }
            }
        }

        /// <summary>
        /// 属性刷新
        /// </summary>
        public Action Feature_RefOther(BattleData bData, CharacterAbility ability, long attribType, SubUnit self, SubUnit target, List<FeatureData> featureDatas, UnitSkillConfig skillConfig, Fix64 percent, bool isReset, bool isClear = false)
        {
            // Applies each feature to bData or ability. With isClear set, it returns a delegate
            // that undoes what was applied. Null is returned when there is nothing to do, or when
            // no clear steps were added.
            if (null == bData.Groups || featureDatas == null || featureDatas.Count <= 0)
            {
                return null;
            }

            // Each lambda below captures a value and featureData declared inside the loop body.
            // Every undo step therefore keeps its own iteration's numbers.
            Action clearAction = null;
            bool isAttrGroup = false;

            for (int i = 0; i < featureDatas.Count; i++)
            {
                var featureData = featureDatas[i];
                if (featureData.IsArray)
                {
                    if (featureData.Values.Count > 0)
                    {
                        // Array features are (subId, value) pairs decoded against the target's
                        // data, as in the DData overload. They mark the attribute group for
                        // clearing.
                        for (int j = 0; j < featureData.Values.Count; j += 2)
                        {
                            if (j == featureData.Values.Count - 1) break;
                            var value = percent * GetRealValue(target.UnitData, (Fix64)featureData.Values[j + 1], skillConfig, false);
                            SingleComponent<GlobalAttrHelper>.Instance.Invoke(bData, featureData.FinalKey, (int)featureData.Values[j], value, attribType);
                            isAttrGroup = true;
                        }
                    }
                }
                else
                {
                    var subId = featureData.SubId;
                    Fix64 value;
                    // Percent features read a source on self: a custom key for FromType -1, the
                    // final key for -2, the armor quality addition for 1000, or else the attribute
                    // numbered FromType. Each is multiplied by PercentValue, and every source
                    // except 1000 is then divided by 100.
                    if (featureData.GetIsPercent)
                    {
                        if (featureData.FromType == -1)
                        {
                            value = self.UnitData.BattleData.QueryFix64(featureData.CustomFeature) * Fix64.New(featureData.PercentValue) / Fix64.hundred;
                        }
                        else if (featureData.FromType == -2)
                        {
                            value = self.UnitData.BattleData.QueryFix64(featureData.FinalKey) * Fix64.New(featureData.PercentValue) / Fix64.hundred;
                        }
                        else if(featureData.FromType == 1000)
                        {
                            value = self.UnitData.GetArmorQualityAddition() * Fix64.New(featureData.PercentValue);
                        }
                        else
                        {
                            value = (float)self.UnitData.GetLong((UnitAttribute)featureData.FromType) * Fix64.New(featureData.PercentValue) / Fix64.hundred;
                        }
                    }
                    else
                    {
                        // Non-percent features decode FinalValue against the target's data and
                        // scale by percent. The percent branch above reads from self instead.
                        value = percent * GetRealValue(target.UnitData, featureData.FinalValue, skillConfig, false);
                    }
                 
                    // On reset, a positive Upper caps the value. For example, Upper 50 and value
                    // 70 stores 50. The add path caps later, against the current total.
                    if (featureData.Upper > 0)
                    {
                        // 属性增加值存在上限
                        if (isReset && value > (Fix64)featureData.Upper)
                        {
                            value = (Fix64)featureData.Upper;
                        }

                    }

                    // Reset overwrites Hatred and the add path accumulates. The undo subtracts the
                    // same amount in both cases, so it mirrors an add and not a reset.
                    if (featureData.FinalKey == "Hatred") //单独处理仇恨
                    {
                        if (isReset)
                        {
                            bData.Hatred = value.int_value;
                        }
                        else
                        {
                            bData.Hatred += value.int_value;
                        }

                        if (isClear)
                        {
                            clearAction += () => { bData.Hatred -= value.int_value; };
                        }
                    }
                    else if (featureData.SelectAbility > 0)
                    {
                        // The ability tag comes from SelectAbility. With a positive subId, reset
                        // uses SetAbility and the add path uses AddAbility, both with the sub-id.
                        // Without one, both paths call AddAbility.
                        var key = (AbilityTag)featureData.SelectAbility;
                        if (isReset)
                        {
                            if (subId > 0)
                            {
                                ability.SetAbility(key, subId, value);
                            }
                            else
                            {
                                // Tags of 10000 or more are logged as abilities that have
                                // sub-types when no subId was given, but the value is still added.
                                if ((int)key >= 10000)
                                {
                                    Log.Error($"尝试刷新有子类型的能力: {key}  {value}");
                                }
                                ability.AddAbility(key, value);
                            }

                        }
                        else
                        {
                            if (subId > 0)
                            {
                                ability.AddAbility(key, subId, value);
                            }
                            else
                            {
                                if ((int)key >= 10000)
                                {
                                    Log.Error($"尝试刷新有子类型的能力: {key}  {value}");
                                }
                                ability.AddAbility(key, value);
                            }
                           
                        }
                        // The undo adds -value under the sub-id, or calls SubAbility without one,
                        // reversing the add whichever path applied it.
                        if (isClear)
                        {
                            clearAction += () =>
                            {
                                if (subId > 0)
                                {
                                    ability.AddAbility(key, subId, -value);
                                }
                                else
                                {
                                    ability.SubAbility(key, value);
                                }
                            };
                        }
                    }
                    else if (!SingleComponent<GlobalAttrHelper>.Instance.ExistKey(featureData.FinalKey))
                    {
                        // Custom damage features write composed attributes keyed by main, match,
                        // target and condition types. Their value is divided by 100 before
                        // storage, along with the feature's Limit and Upper.
                        if (featureData.GetCustomDamageType)
                        {
                            var mainType = featureData.CustomDamageMainType;
                            var matchType = BehaviourHelper.GetExtAttr(featureData.SelectTarget);
                            var targetType = BehaviourHelper.GetExtAttr(featureData.MatchTarget);
                            var conditionType = featureData.CustomDamageType;
                            var customKey = featureData.CustomComposeKey;
                            var tempValue = value / Fix64.hundred;
                            var limit = (Fix64)featureData.Limit;
                            var upper = (Fix64)featureData.Upper;

                            // FromType 1001 takes its key from the skill's RealDamageType and
                            // writes through UpdateComposeBattleAttr2. Other FromTypes use subId
                            // and the custom compose key.
                            if (featureData.FromType == 1001)
                            {
                                var longValue = bData.QuerySkillId("RealDamageType", featureData.FromType == 1001);
                                bData.UpdateComposeBattleAttr2(attribType, mainType, matchType, targetType, conditionType, longValue, tempValue, limit, upper, isReset);

                                if (isClear)
                                {
                                    // A reset entry is undone by writing zero with reset still
                                    // set. An additive entry is undone by adding -tempValue
                                    // without reset.
                                    if (isReset)
                                    {
                                        clearAction += () => { bData.UpdateComposeBattleAttr2(attribType, mainType, matchType, targetType, conditionType, longValue, Fix64.zero, limit, upper, isReset); };
                                    }
                                    else
                                    {
                                        clearAction += () => { bData.UpdateComposeBattleAttr2(attribType, mainType, matchType, targetType, conditionType, longValue, -tempValue, limit, upper, false); };
                                    }
                                }
                            }
                            else
                            {
                                bData.UpdateComposeBattleAttr(attribType, mainType, matchType, targetType, conditionType, subId, customKey, tempValue, limit, upper, isReset);

                                if (isClear)
                                {
                                    if (isReset)
                                    {
                                        clearAction += () => { bData.UpdateComposeBattleAttr(attribType, mainType, matchType, targetType, conditionType, subId, customKey, Fix64.zero, limit, upper, isReset); };
                                    }
                                    else
                                    {
                                        clearAction += () => { bData.UpdateComposeBattleAttr(attribType, mainType, matchType, targetType, conditionType, subId, customKey, -tempValue, limit, upper, false); };
                                    }
                                }
                            }
                        }
                        else if (featureData.FinalKey == "OnceAtkSkill" || featureData.FinalKey == "OnceAtkSkillCount")
                        {
                            // Setting OnceAtkSkill drops any stored OnceAtkSkillCount, so a new
                            // skill does not inherit an old count. These keys register no undo
                            // step.
                            if (featureData.FinalKey == "OnceAtkSkill")
                            {
                                bData.RemoveOther("OnceAtkSkillCount");
                            }
                            bData.SetOther(featureData.FinalKey, value.int_value);
                        }
                        else
                        {
                            if (isReset)
                            {
                                bData.SetOther(featureData.FinalKey, value);
                            }
                            else
                            {
                                // On the add path, a positive Upper limits the addition to the
                                // room left. With Upper 50, current 30 and value 35, only 20 is
                                // added. If no room is left, the feature is skipped and no undo
                                // step is added for it.
                                if ((Fix64)featureData.Upper > Fix64.zero)
                                {
                                    var temp = featureData.Upper - bData.QueryFix64(featureData.FinalKey);
                                    value = Fix64.Min(temp, value);
                                    if (value <= Fix64.zero) 
                                    {
                                        continue;   // 属性已经大于属性上限
                                    }
                                }
                                bData.AddOther(featureData.FinalKey, value);
                            }
                            if (isClear)
                            {
                                // The undo subtracts exactly the capped value that was added.
                                clearAction += () => { bData.AddOther(featureData.FinalKey, -value); };
                            }
                        }
                    }
                    else
                    {
                        // The group is marked for clearing before the cap check. A feature skipped
                        // by the cap still causes the whole group to be cleared by the undo.
                        isAttrGroup = true;
                        if (!isReset && featureData.Upper > 0)
                        {
                            var attrConfig = AttrConfigCategory.Instance.GetConfig(featureData.FinalKey);
                            var isPercentCalc = attrConfig?.IsValue ?? false;
                            var currentValue = bData.Groups.GetGroup(attribType, false)?.GetValue(featureData.FinalKey) ?? Fix64.zero;
                            // The current group value is scaled by 100 unless the attribute config
                            // has IsValue. For example, Upper 50 with a stored 0.3 gives 30 used,
                            // so at most 20 more is added. Anything at or below the tolerance is
                            // skipped.
                            var temp = featureData.Upper - (isPercentCalc ? Fix64.one : Fix64.hundred) * currentValue;
                            value = Fix64.Min(temp, value);
                            if (value <= GlobalConstant.Fix64TOLERANCE) continue;
                        }

                        SingleComponent<GlobalAttrHelper>.Instance.Invoke(bData, featureData.FinalKey, featureData.SubId, value, attribType);
                    }
                }
            }

            // Group attributes are not undone one by one. The undo clears the whole attribType
            // group, which also removes anything else stored under that key.
            if (isClear)
            {
                if (isAttrGroup)
                {
                    clearAction += () => { bData.Groups.Clear(attribType); };
                }
            }

            return clearAction;
        }

        public void Feature_Bind(SubUnit self, SubUnit target, bool bindTarget, bool bindSelf, Action clearAction)
        {
        }

        /// <summary>
        /// 获取品阶调整系数
        /// </summary>
        /// <param name="unitType"></param>
        /// <param name="unitId"></param>
        /// <param name="quality"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public Fix64 GetQualityFactor(UnitType unitType, int unitId, int quality,string type)
        {
            // Only hero unit types read the quality config. A missing or non-positive value leaves
            // the factor at one, so it never zeroes an attribute.
            Fix64 qualityFactor = Fix64.one;
            if (unitType.IsHero())
            {
                Fix64 value = UnitQualityConfigCategory.Instance.GetValue(unitId, quality, type);
                if (value > Fix64.zero)
                {
                    qualityFactor *= value;
                }
            }
            return qualityFactor;
        }


        /// <summary>
        /// 获取成长调整系数
        /// </summary>
        /// <param name="unitType"></param>
        /// <param name="level"></param>
        /// <param name="lvStep"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public Fix64 GetGrowFactor(UnitType unitType, int level, int lvStep, string type, bool isOldFactor)
        {
            // Soldier and Guardian read the grow-factor config for level and lvStep, using
            // GetValue2 when isOldFactor is set. Every other unit type grows linearly.
            Fix64 growFactor = Fix64.one;
            if (unitType == UnitType.Soldier || unitType == UnitType.Guardian)
            {
                var growFactorConfig = UnitGrowFactorConfigCategory.Instance.GetConfig(level, lvStep);
                growFactor = isOldFactor ? growFactorConfig.GetValue2(type) : growFactorConfig.GetValue(type);
            }
            else
            {
                // Other unit types use level minus one, so level 1 adds no growth and level 5
                // gives 4.
                growFactor = (Fix64)(level - 1);
            }
            return growFactor;
        }

        /// <summary>
        /// 获取属性值
        /// </summary>
        /// <param name="type"></param>
        /// <param name="baseValue"></param>
        /// <param name="growValue"></param>
        /// <param name="qualityFactor"></param>
        /// <param name="growFactor"></param>
        /// <returns></returns>
        public Fix64 GetConfigAttr(string type, Fix64 baseValue,Fix64 growValue, Fix64 qualityFactor, Fix64 growFactor)
        {
           
            // Example: base 100, grow 10, growFactor 4 and quality 1.5 give 210. That becomes 2.1
            // when the attribute config exists and is not IsValue. A missing config is treated as
            // a value attribute.
            Fix64 num = (baseValue + growValue * growFactor) * qualityFactor;
            AttrConfig config = AttrConfigCategory.Instance.GetConfig(type);
            if (config != null && !config.IsValue)       //非数值类，则除以100
            {
                num /= Fix64.hundred;
                return num;
            }
            // Value attributes are capped at int.MaxValue and then cut to their integer part, so
            // 210.7 becomes 210.
            if (num > int.MaxValue)
            {
                return (Fix64)int.MaxValue;
            }
            return (Fix64)num.int_value;
        }
    }
}
