/*
 * Extension methods on Player that mostly pass straight through to the player's Role: permanent
 * and daily record counters keyed by a type and an optional sub-type, unit lookup across the
 * normal unit container and the special-unit store, and adding and removing units. Higher-level
 * methods build on these. GainNewUnit raises global-attribute counters by job, race, type and
 * element. AfterRefreshUnitQuality keeps the best quality reached per unit id. The slot methods
 * gather slot configs and feed them to one shared unlock routine. CheckUnitRequire validates a set
 * of unit ids against race, job, element and quality demands.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static partial class PlayerExtension
    {
        #region 全局成就
        /// <summary>
        /// Clears the type-1501 record under this sub-type. Only when the role's cultivate groups
        /// exist does it then ask CultivateData to refresh the collected attribute for the same
        /// sub-type.
        /// </summary>
        public static void RemoveGlobalAttrRecord(this Player self, GlobalAttrRequire subType, Action callback = null)
        {
            self.RemoveRecord(1501, (int)subType, callback);
            if (self.Role.CultivateData.Groups != null)
            {
                self.Role.CultivateData.RefreshCollectAttr(subType);
            }
        }
        #endregion

        #region Record
        /// <summary>
        /// Every record method in this region hands its arguments unchanged to the same-named Role
        /// method. Overloads differ only in taking a sub-type key, and in taking a bool flag or an
        /// int value. The bool-returning variants pass back whatever the Role reports.
        /// </summary>
        public static bool SetRecord(this Player self, int type, bool flag, Action callback = null)
        {
            return self.Role.SetRecord(type, flag, callback);
        }

        public static bool SetRecord(this Player self, int type, int subType, bool flag, Action callback = null)
        {
            return self.Role.SetRecord(type, subType, flag, callback);
        }

        public static void SetRecord(this Player self, int type, int value, Action callback = null)
        {
            self.Role.SetRecord(type, value, callback);
        }

        public static void SetRecord(this Player self, int type, int subType, int value, Action callback = null)
        {
            self.Role.SetRecord(type, subType, value, callback);
        }

        public static bool SetMaxRecord(this Player self, int type, int value, Action callback = null)
        {
            return self.Role.SetMaxRecord(type, value, callback);
        }

        public static bool SetMaxRecord(this Player self, int type, int subType, int value, Action callback = null)
        {
            return self.Role.SetMaxRecord(type, subType, value, callback);
        }

        /// <summary>
        /// With the default value of 1, AddRecord(type) bumps the counter by one.
        /// </summary>
        public static void AddRecord(this Player self, int type, int value = 1, Action callback = null)
        {
            self.Role.AddRecord(type, value, callback);
        }

        public static void AddRecord(this Player self, int type, int subType, int value, Action callback = null)
        {
            self.Role.AddRecord(type, subType, value, callback);
        }

        public static void RemoveRecord(this Player self, int type, Action callback = null)
        {
            self.Role.RemoveRecord(type, callback);
        }

        public static void RemoveRecord(this Player self, int type, int subType, Action callback = null)
        {
            self.Role.RemoveRecord(type, subType, callback);
        }

        public static int GetRecord(this Player self, int type)
        {
            return self.Role.GetRecord(type);
        }

        public static int GetRecord(this Player self, int type, int subType)
        {
            return self.Role.GetRecord(type, subType);
        }

        public static bool HasRecord(this Player self, int type)
        {
            return self.Role.HasRecord(type);
        }

        public static bool HasRecord(this Player self, int type, int subType)
        {
            return self.Role.HasRecord(type, subType);
        }

        /// <summary>
        /// The daily variants mirror the permanent ones above but call the Role's daily record
        /// methods. AddDailyRecord has no default amount.
        /// </summary>
        public static bool SetDailyRecord(this Player self, int type, bool flag, Action callback = null)
        {
            return self.Role.SetDailyRecord(type, flag, callback);
        }

        public static bool SetDailyRecord(this Player self, int type, int subType, bool flag, Action callback = null)
        {
            return self.Role.SetDailyRecord(type, subType, flag, callback);
        }

        public static void SetDailyRecord(this Player self, int type, int value, Action callback = null)
        {
            self.Role.SetDailyRecord(type, value, callback);
        }

        public static void SetDailyRecord(this Player self, int type, int subType, int value, Action callback = null)
        {
            self.Role.SetDailyRecord(type, subType, value, callback);
        }

        public static void AddDailyRecord(this Player self, int type, int value, Action callback = null)
        {
            self.Role.AddDailyRecord(type, value, callback);
        }

        public static void AddDailyRecord(this Player self, int type, int subType, int value, Action callback = null)
        {
            self.Role.AddDailyRecord(type, subType, value, callback);
        }

        public static void RemoveDailyRecord(this Player self, int type, Action callback = null)
        {
            self.Role.RemoveDailyRecord(type, callback);
        }

        public static void RemoveDailyRecord(this Player self, int type, int subType, Action callback = null)
        {
            self.Role.RemoveDailyRecord(type, subType, callback);
        }

        public static int GetDailyRecord(this Player self, int type)
        {
            return self.Role.GetDailyRecord(type);
        }

        public static int GetDailyRecord(this Player self, int type, int subType)
        {
            return self.Role.GetDailyRecord(type, subType);
        }

        public static bool HasDailyRecord(this Player self, int type)
        {
            return self.Role.HasDailyRecord(type);
        }

        public static bool HasDailyRecord(this Player self, int type, int subType)
        {
            return self.Role.HasDailyRecord(type, subType);
        }
        #endregion

        #region Unit

        /// <summary>
        /// The string overload searches only the normal unit container, with no special-unit
        /// fallback.
        /// </summary>
        public static UnitEns GetUnit(this Player self, string iid)
        {
            return self.Role.UnitContainer.GetUnit(iid);
        }

        /// <summary>
        /// Searches the normal container first and falls back to the special-unit store, so null
        /// means neither store holds the id.
        /// </summary>
        public static UnitEns GetUnit(this Player self, long iid)
        {
            var result = self.Role.UnitContainer.GetUnit(iid);
            if (result != null) return result;
            return self.Role.SpecialUnit.GetSpecialUnit(iid);
        }

        public static List<long> GetUnitList(this Player self, int classId)
        {
            return self.Role.UnitContainer.GetUnitList(classId);
        }

        public static List<long> GetSpecialUnitList(this Player self, int classId)
        {
            return self.Role.SpecialUnit.GetSpecialUnitList(classId);
        }

        public static bool HasUnit(this Player self, int classId)
        {
            return self.Role.UnitContainer.HasUnit(classId);
        }

        /// <summary>
        /// Converts the id with UID() before the lookup and checks only the normal container, so a
        /// special unit that GetUnit(long) would find still yields false here.
        /// </summary>
        public static bool ContainsUnit(this Player self, long iid)
        {
            return self.Role.UnitContainer.Contains(iid.UID());
        }

        /// <summary>
        /// Sums picture scores for every unit config of the given job. Record 1527 under a config
        /// id acts as a count n, and steps 1 through n each add the score of the picture config for
        /// the unit's quality and that step. Example: a record of 3 adds the scores for steps 1, 2
        /// and 3. A record of 0 or less adds nothing.
        /// </summary>
        public static int GetUnitJobScore(this Player self, UnitJob job)
        {
            var score = 0;
            var list = UnitConfigCategory.Instance.GetUnitList(job);
            foreach (var cfg in list)
            {
                var qualityRecord = self.GetRecord(1527, cfg);
                for (var i = 1; i <= qualityRecord; i++)
                {
                    var unitConfig = UnitConfigCategory.Instance.Get(cfg);
                    var pictureConfig = UnitPictureConfigCategory.Instance.GetNewConfig(unitConfig.Quality, i);
                    score += pictureConfig.Score;
                }
            }
            return score;
        }

        public static void GainNewUnit(this Player self, UnitConfig unitConfig)
        {
            if (unitConfig == null) return;
            // Returns early when record 1509 already holds this config id. This method never
            // writes 1509, so the guard only stops repeat counting if the caller marks the record.
            if (self.HasRecord(1509, unitConfig.Id)) return;
            // Each of the three switches adds at most one counter. Jobs, races or types not listed
            // add nothing. Example: a Mage, Human, Turret unit with an element raises GainMage,
            // GainHuman, GainTurret and ElementHero by one each.
            switch (unitConfig.UnitJob)
            {
                case UnitJob.Summoner:
                    self.AddGlobalAttrRecord(GlobalAttrRequire.GainSummoner, 1, null);
                    break;
                case UnitJob.Mage:
                    self.AddGlobalAttrRecord(GlobalAttrRequire.GainMage, 1);
                    break;
                case UnitJob.Archer:
                    self.AddGlobalAttrRecord(GlobalAttrRequire.GainArcher, 1);
                    break;  
                case UnitJob.Guardian:
                    self.AddGlobalAttrRecord(GlobalAttrRequire.GainGuardian, 1);
                    break;
                case UnitJob.Vanguard:
                    // Vanguard units are counted under GainCharge.
                    self.AddGlobalAttrRecord(GlobalAttrRequire.GainCharge, 1);
                    break;
            }
            switch (unitConfig.UnitRace)
            {
                case UnitRace.Demigod:
                    self.AddGlobalAttrRecord(GlobalAttrRequire.GainDemigod, 1);
                    break;
                case UnitRace.Human:
                    self.AddGlobalAttrRecord(GlobalAttrRequire.GainHuman, 1);
                    break;
                case UnitRace.Demon:
                    self.AddGlobalAttrRecord(GlobalAttrRequire.GainDemon, 1);
                    break;
                case UnitRace.Elf:
                    self.AddGlobalAttrRecord(GlobalAttrRequire.GainElf, 1);
                    break;
                case UnitRace.Darkin:
                    self.AddGlobalAttrRecord(GlobalAttrRequire.GainDarkin, 1);
                    break;
                case UnitRace.Machinery:
                    self.AddGlobalAttrRecord(GlobalAttrRequire.GainMachinery, 1);
                    break;
                case UnitRace.OtherWorld:
                    self.AddGlobalAttrRecord(GlobalAttrRequire.GainOtherWorld, 1);
                    break;
                case UnitRace.SpiritRealm:
                    self.AddGlobalAttrRecord(GlobalAttrRequire.GainSpiritRealm, 1);
                    break;
            }
            switch (unitConfig.UnitType)
            {
                case UnitType.Turret:
                    self.AddGlobalAttrRecord(GlobalAttrRequire.GainTurret, 1);
                    break;
                case UnitType.Armor:
                    self.AddGlobalAttrRecord(GlobalAttrRequire.GainArmor, 1);
                    break;
                case UnitType.Amplifier:
                    self.AddGlobalAttrRecord(GlobalAttrRequire.GainAmplifier, 1);
                    break;
            }
            // Any element other than None counts toward ElementHero, whichever element it is.
            if (unitConfig.UnitAttr != UnitAttr.None)
            {
                self.AddGlobalAttrRecord(GlobalAttrRequire.ElementHero, 1);
            }
        }


        /// <summary>
        /// When noRecord is false, Charger and Guard units add one to record 1518 under the new
        /// quality, advance theme progress 16 and publish event 10005. Other units advance theme
        /// progress 26, except Castle units, which add nothing. The best-quality update below runs
        /// whether or not noRecord is set.
        /// </summary>
        public static void AfterRefreshUnitQuality(this Player self, UnitConfig unitConfig, int quality, bool noRecord = false)
        {
            if (!noRecord)
            {
                if (unitConfig.UnitType == UnitType.Charger || unitConfig.UnitType == UnitType.Guard)
                {
                    self.AddRecord(1518, quality, 1);
                    self.Role.AddThemeProg(16, 1, quality);
                    Game.EventSystem.Publish(10005, self.Role, unitConfig.Id, quality);
                }
                else if(unitConfig.UnitType != UnitType.Castle)
                {
                    self.Role.AddThemeProg(26, 1, quality);
                }
            }
            // The stored best quality (record 1507 by unit id) is compared against the config's
            // base quality. A stored value below the base is treated as the base for the delta
            // check.
            var curQuality = self.GetRecord(1507, unitConfig.Id);
            var isDouble = curQuality.IsQualitySmaller(unitConfig.Quality);
            if (isDouble) curQuality = unitConfig.Quality;
            var qualityDelta = quality.GetQualityDelta(curQuality);
            // A positive delta stores the new quality. For Armor, Army and Turret units it also
            // lets the gift-pack component try to push a part-quality offer.
            if (qualityDelta > 0)
            {
                self.SetRecord(1507, unitConfig.Id, quality);
                if (unitConfig.UnitType == UnitType.Armor || unitConfig.UnitType == UnitType.Army || unitConfig.UnitType == UnitType.Turret)
                    SingleComponent<GiftPackComponent>.Instance.TryPushPartQuality(self.Role, quality);
            }
            else
            {
                // When the stored value was below the base, the record is still overwritten even
                // if the new quality is no higher than the base.
                if (isDouble) self.SetRecord(1507, unitConfig.Id, quality);
            }
        }

        /// <summary>
        /// Asks SlotHelper for the slot configs between the two levels and runs them through the
        /// shared unlock routine.
        /// </summary>
        public static void RefreshSlotUnlock(this Player self, int beforeLevel, int level)
        {
            var cfgs = SingleComponent<SlotHelper>.Instance.GetLevelConfigs(beforeLevel, level);
            self.RefreshSlotUnlock(cfgs);
        }

        /// <summary>
        /// Collects Reinforcements slots whose Unlock condition is met or whose Level requirement
        /// the player has reached. Slots with any other unlock type are not collected here.
        /// </summary>
        public static void RefreshReinforcementsSlotUnlock(this Player self)
        {
            var cfgs = UnitSlotConfigCategory.Instance.GetSortConfigs();  //要求按升序
            var unlockCfgs = new List<UnitSlotConfig>();
            for (int i = 0; i < cfgs.Count; i++)
            {
                UnitSlotConfig cfg = cfgs[i];
                if (cfg.UnitType == UnitType.Reinforcements)
                {
                    if (cfg.SlotUnlockType == SlotUnlockType.Unlock && self.IsUnlock(cfg.SlotUnlockValue))
                    {
                        unlockCfgs.Add(cfg);
                    }
                    else if (cfg.SlotUnlockType == SlotUnlockType.Level && self.Level >= cfg.SlotUnlockValue)
                    {
                        unlockCfgs.Add(cfg);
                    }
                }
            }
            self.RefreshSlotUnlock(unlockCfgs);
        }

        /// <summary>
        /// A null list does nothing, and already unlocked slots are skipped. An Unlock-type slot
        /// needs its unlock id satisfied. A Front-type slot needs slot Id-1 to be unlocked, as the
        /// profile stands at that point in the loop, so list order matters. Any other type, Level
        /// included, is unlocked without a further check, which leaves level filtering to the
        /// caller.
        /// </summary>
        public static void RefreshSlotUnlock(this Player self, List<UnitSlotConfig> cfgs)
        {
            if (cfgs == null) return;
            foreach (var cfg in cfgs)
            {
                if (!self.Profile.IsSlotUnlock(cfg.Id))
                {
                    if (cfg.SlotUnlockType == SlotUnlockType.Unlock && !self.IsUnlock(cfg.SlotUnlockValue)) continue;
                    if (cfg.SlotUnlockType == SlotUnlockType.Front && !self.Profile.IsSlotUnlock(cfg.Id - 1)) continue;
                    PlayerProfileSystem.SetSlotUnlock(self.Role, cfg, true);
                }
            }
        }

        /// <summary>
        /// Record 1026 is read as a packed number whose tens digit marks this grant. value % 100
        /// &lt; 10 means that digit is zero. Example: a value of 3 gives unit 94004 and stores 13.
        /// On the next call 13 % 100 is not below 10, so no second unit is given. The record is
        /// written only when it changed.
        /// </summary>
        public static void RefreshFirstSlotUnit(this Player self, int magicType = 0)
        {
            var value = self.GetRecord(1026);
            var newValue = value;
            var slotId = 401;
            var unitId = 94004;
            if (self.IsSlotUnlock(slotId) && value % 100 < 10)
            {
                self.AddUnit(unitId, "解锁", magicType);
                newValue += 10;
            }
            if (value != newValue) self.SetRecord(1026, newValue);
        }
        #endregion

        #region Relic

        /// <summary>
        /// Returns if the unit is in neither store. Otherwise it empties only the first resonance
        /// slot holding the id and puts that slot on cooldown kind 1, ending 86400 past the current
        /// game time.
        /// </summary>
        public static void ResonateUnitDown(this Player self, long iid)
        {
            var target = self.GetUnit(iid);
            if (target == null) return;
            var slots = ResonanceInfoExtension.GetUnitMaxSlot(self.Role);
            var slotCount = self.Role.ResonanceInfo.GetUnitSlotCount();
            for (int i = 0; i < slotCount; i++)
            {
                var unitIid = self.Role.ResonanceInfo.GetUnit(i);
                if (unitIid == iid)
                {
                    self.Role.ResonanceInfo.SetUnitSlot(i, 0);
                    self.Role.ResonanceInfo.SetSlotCool(1, i, DateMgr.Game.Now + 86400);
                    break;
                }
            }
        }

        #endregion

        #region UnitAdd
        /// <summary>
        /// Always adds an amount of 1. logFrom is passed through to the Role as the source label.
        /// </summary>
        public static bool AddUnit(this Player self, int id, string logFrom, int magicType = 0, int quality = 0, int ensType = 0)
        {
            return self.Role.AddUnit(id, 1, logFrom, magicType, quality, ensType);
        }

        public static long AddPart(this Player self, int id, string logFrom, int quality, int amount, int magicType = 0, int ensType = 0)
        {
            return self.Role.AddPart(id, logFrom, quality, amount, magicType, ensType);
        }

        /// <summary>
        /// Because iid is passed by ref, the Role's method can write an id back into the caller's
        /// variable.
        /// </summary>
        public static bool AddSpecialUnit(this Player self, ref long iid, int id, string logFrom, int ensType,  int magicType = 0, int quality = 0)
        {
            return self.Role.AddSpecialUnit(ref iid, id, 1, logFrom, ensType, magicType, quality);
        }

        
        #endregion

        #region Unit Remove
        
        /// <summary>
        /// Always passes true as the Role's third argument. rollbackHoly defaults to true.
        /// </summary>
        public static void RemoveUnit(this Player self, long iid, string logFrom, bool rollbackHoly = true)
        {
            self.Role.RemoveUnit(iid, logFrom, true, rollbackHoly);
        }

        public static void RemoveSpecialUnit(this Player self, long iid, string logFrom)
        {
            self.Role.RemoveSpecialUnit( iid, logFrom);
        }

        /// <summary>
        /// A null list for the type does nothing. Each listed unit is removed by its IID under a
        /// fixed log label.
        /// </summary>
        public static void ClearSpecialUnits(this Player self, UnitEnsType type)
        {
            var list = self.SpecialUnit.GetUnitEnsList(type);
            if (list != null)
            {
                foreach (var entity in list)
                {
                    self.RemoveSpecialUnit(entity.IID, "试炼山谷");
                }
            }
        }

        /// <summary>
        /// Returns false for a null or empty id list. It also returns false as soon as an id is
        /// missing from the normal container or is already assigned. Ids that pass those checks but
        /// lack a config, or fail CanAssign, are accepted yet satisfy nothing. Required races, jobs
        /// and elements are sets, so duplicates in those arrays collapse. Each counted unit ticks
        /// off its own race, job and element.
        /// </summary>
        public static bool CheckUnitRequire(this Player self, long[] list, int[] needQualities, int[] needRaces = null, int[] needJobs = null, int[] needAttrs = null)
        {
            if (list == null || list.Length == 0)
            {
                return false;
            }
            // levels collects the required races as keys; the value is unused beyond marking
            // presence.
            Dictionary<int, int> levels = new();
            if (needRaces != null)
            {
                for (int i = 0; i < needRaces.Length; i++)
                {
                    levels[needRaces[i]] = 1;
                }
            }
            Dictionary<int, int> jobs = new();
            if (needJobs != null)
            {
                for (int i = 0; i < needJobs.Length; i++)
                {
                    jobs[needJobs[i]] = 1;
                }
            }
            Dictionary<int, int> attrs = new();
            if (needAttrs != null)
            {
                for (int i = 0; i < needAttrs.Length; i++)
                {
                    attrs[needAttrs[i]] = 1;
                }
            }
            var dictQuality = new Dictionary<int, int>();
            for (int i = 0; i < list.Length; i++)
            {
                if (!self.ContainsUnit(list[i])) return false;
                if (self.Role.IsUnitAssign(list[i])) return false;  // 被编入魂力的点晶不可重复消耗
                var unit = self.GetUnit(list[i]);
                if (unit != null && unit.Config() != null && unit.CanAssign())
                {
                    if (!dictQuality.ContainsKey(unit.Quality))
                    {
                        dictQuality[unit.Quality] = 0;
                    }
                    dictQuality[unit.Quality]++;
                    levels.Remove((int)unit.Config().UnitRace);
                    jobs.Remove((int)unit.Config().UnitJob);
                    attrs.Remove((int)unit.Config().UnitAttr);
                }
            }
            // A single unmatched race, job or element fails the check before qualities are
            // considered.
            if ((levels.Count > 0) || (jobs.Count > 0) || (attrs.Count > 0))
            {
                return false;
            }
            // Each needed quality consumes one counted unit. It takes the first quality that has
            // units left, searching Qualities from GetQualityNo's index to the end, so a later
            // entry in that list can stand in. Example: needs {q1, q1} with units of q1 and q2,
            // where q2 comes after q1. The first need takes q1, the second finds q1 used up and
            // takes q2, and the result is true. A third q1 need would fail.
            if (needQualities != null)
            {
                for (int i = 0; i < needQualities.Length; i++)
                {
                    var quality = needQualities[i];
                    var index = SingleComponent<CollectionUtil>.Instance.GetQualityNo(quality, true);
                    var isEnough = false;
                    for (int j = index; j < SingleComponent<CollectionUtil>.Instance.Qualities.Count; j++)
                    {
                        var findQuality = SingleComponent<CollectionUtil>.Instance.Qualities[j];
                        if (dictQuality.ContainsKey(findQuality))
                        {
                            dictQuality[findQuality]--;
                            if (dictQuality[findQuality] <= 0)
                            {
                                // Emptied qualities are removed so ContainsKey stops matching them
                                // for later needs.
                                dictQuality.Remove(findQuality);
                            }
                            isEnough = true;
                            break;
                        }
                    }
                    if (!isEnough)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion

        #region Battle


        /// <summary>
        /// Each key builder is created once when the type initializes, from its own prefix through
        /// CacheKeys.GetBuilder.
        /// </summary>
        private static CacheKeyMap s_BattleSeed = CacheKeys.GetBuilder("seed");
        private static CacheKeyMap s_BattleTeam = CacheKeys.GetBuilder("team");
        private static CacheKeyMap s_BattleTactics = CacheKeys.GetBuilder("tactics");
        private static CacheKeyMap s_BattleEnemy = CacheKeys.GetBuilder("enemy");
        private static CacheKeyMap s_BattleDb = CacheKeys.GetBuilder("battledb");
        private static CacheKeyMap s_BattleTeams = CacheKeys.GetBuilder("teams");
        private static CacheKeyMap s_BattleFills = CacheKeys.GetBuilder("battlefills");
        private static CacheKeyMap s_BattleHook = CacheKeys.GetBuilder("hook");
        private static CacheKeyMap s_BattleHookResult = CacheKeys.GetBuilder("bhr");
        private static CacheKeyMap s_BattleInherit = CacheKeys.GetBuilder("binherit");

        #endregion

        #region 预约奖励

        /// <summary>
        /// Both localized strings are resolved once at static initialization and keep that value
        /// for the process lifetime.
        /// </summary>
        private static readonly string Mail_Welcome_Title = Mail.Localize("Mail_Welcome_Title");
        private static readonly string Mai_Welcome_Content = Mail.Localize("Mai_Welcome_Content");
        /// <summary>
        /// Bonus data exported once from the int pair { 1944, 1 } with a null string argument.
        /// </summary>
        static DData[] s_ReservationBonus = BonusInfo.Export(new int[] { 1944, 1 }, (string)null);
        #endregion

        /// <summary>
        /// Groups the rollback config, the unit config, the quality before rollback and the grants
        /// to hand out. Grants is readonly, so the list reference is fixed but its contents can
        /// change.
        /// </summary>
        public class UnitRollbackQualityPlan
        {
            public UnitRollbackConfig Config;
            public UnitConfig UnitConfig;
            public int BeforeQuality;
            public readonly List<UnitRollbackGrant> Grants = new();
        }

        /// <summary>
        /// A grant is a value type, so changing a copy read out of the Grants list does not change
        /// the entry stored in the list.
        /// </summary>
        public struct UnitRollbackGrant
        {
            public bool IsUnit;
            public int ClassId;
            public int Amount;
            public int Quality;
            public int RollbackRecord;
        }
    }
}
