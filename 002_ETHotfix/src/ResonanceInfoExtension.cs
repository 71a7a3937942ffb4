/*
 * Keeps a player's resonance state: which heroes and holy items sit in numbered slots, slot
 * cooldowns, packed resonance stats for each equip type, and the shared resonance and holy levels.
 * The Check methods return a message key string, or null when the action may go ahead. Slot
 * contents live in SlotData under keys from GetSlotKey, cooldowns in SlotCool, and equip group
 * choices in GoldEquips. Before the ResonanceMax unlock, the seven resonance heroes are kept in
 * the Units list and there are 20 unit slots. UnlockResonanceMax moves every slotted hero up seven
 * places and puts those seven heroes into slots 0 to 6, and the unit slot limit becomes 27.
 * Refresh methods recompute the derived values and then ask the affected heroes to rebuild their
 * stats.
 */
using ETHotfix;
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public static class ResonanceInfoExtension
    {
        #region 数据设置

        /// <summary>
        /// Stores the group chosen for one equip type on one hero. The key joins the enum name with
        /// the hero's UID string, and GetEquipGroup reads the same key. GoldEquips is created on
        /// first use.
        /// </summary>
        public static void SetEquipGroup(this ResonanceInfo self, EquipType equipType, long unitIID, int groupId)
        {
            if (self.GoldEquips == null)
            { self.GoldEquips = new DData(); }
            self.GoldEquips.Set($"{equipType}{unitIID.UID()}", groupId);
            // Writes the mutated instance back through the member. Every in-place change to a
            // DData or list in this file is followed by such a write-back, so keep one after any
            // new mutation.
            self.GoldEquips = self.GoldEquips;
        }

        /// <summary>
        /// Holy slots store the item id as an int, which GetHolyItem reads back with QueryInt.
        /// </summary>
        public static void SetHolyItemSlot(this ResonanceInfo self, int slot, int id) => self.SetSlot((int)SlotType.Holy, slot, id);

        /// <summary>
        /// Returns true when either the level or the step actually changed. The task record is
        /// updated with the level on every call, even when nothing changed.
        /// </summary>
        public static bool SetResonateLevel(this ResonanceInfo self, int level, int step)
        {
            bool result = false;
            if (self.UnitLevel != level)
            {
                self.UnitLevel = level;
                result = true;
            }
            if (self.UnitResLevelStep != step)
            {
                self.UnitResLevelStep = step;
                result = true;
            }
            self.Domain.SetTaskMaxRecord(TaskType.ResonanceLevel, level);
            return result;
        }

        public static void SetSlotCool(this ResonanceInfo self, int kind, int slot, int time)
        {
            // Holy slots are fixed at 20. Unit slots number 20, or 27 after the max unlock. Any
            // other kind gets 0, so the range check below drops the write.
            var maxSlot = kind switch
            {
                (int)SlotType.Holy => 20,
                (int)SlotType.Unit => GetUnitMaxSlot(self.Domain),
                _ => 0,
            };
            if (!IsSlotInRange(slot, maxSlot)) return;

            if (self.SlotCool == null) { self.SlotCool = new DData(); }
            self.SlotCool.Set(GetSlotCoolKey(kind, slot), time);
            self.SlotCool = self.SlotCool;
        }

        /// <summary>
        /// Unit slots store the hero's UID string rather than the long id. GetUnit and
        /// ContainsUnitSlotValue compare against that string form.
        /// </summary>
        public static void SetUnitSlot(this ResonanceInfo self, int slot, long iid) => self.SetSlot((int)SlotType.Unit, slot, iid.UID());

        /// <summary>
        /// A write to a slot outside the range for its kind is silently ignored. Because of this,
        /// slots 20 to 26 can only be written once the unit maximum has become 27.
        /// </summary>
        private static void SetSlot(this ResonanceInfo self, int kind, int slot, object value)
        {
            var maxSlot = kind switch
            {
                (int)SlotType.Holy => 20,
                (int)SlotType.Unit => GetUnitMaxSlot(self.Domain),
                _ => 0,
            };
            if (!IsSlotInRange(slot, maxSlot)) return;

            if (self.SlotData == null) { self.SlotData = new DData(); }
            self.SlotData.Set(GetSlotKey(kind, slot), value);
            self.SlotData = self.SlotData;
        }

        #endregion

        #region 数据刷新

        /// <summary>
        /// Writes 0 into the packed value of every equip type. That is also the value GetEquipInfo
        /// decodes to an all-zero info.
        /// </summary>
        public static void ClearEquipQuality(this ResonanceInfo self)
        {
            foreach (var eType in GlobalConstant.EquipTypes)
            { self.SetEquipInfo((int)eType, 0); }
        }

        /// <summary>
        /// Recomputes one packed int per equip type from the current heroes' equipment, stores any
        /// value that changed, and refreshes all resonating heroes' equipment when something
        /// changed or forceRefresh is set. Nothing happens before the EquipResonance unlock.
        /// </summary>
        public static void RefreshEquipResonance(this ResonanceInfo self, bool forceRefresh = false)
        {
            if (!self.Domain.IsUnlock(UnlockType.EquipResonance)) return;

            bool flag;
            Dictionary<EquipType, ResonanceEquipInfo> equipData;

            // In max mode the seven heroes sit in slots, so there is no check on the Units count
            // here.
            if (self.Domain.IsUnlock(UnlockType.ResonanceMax))
            {
                flag = false;
                equipData = self.GetEquipData();
                foreach (var eType in GlobalConstant.EquipTypes)
                {
                    equipData.TryGetValue(eType, out var resEquipInfo);
                    int dbVal = 0;
                    // A type counts only when Num is at least 7. Otherwise the stored value
                    // becomes 0 and the partial aggregate is only logged.
                    if (resEquipInfo != null && resEquipInfo.Num >= 7)
                    {
                        // Bit layout as (offset, width): awake 0/5, star 6/5, level 11/10, quality
                        // 21/6, special level 27/4. Bit 5 stays unused. GetEquipInfo(int) decodes
                        // with the same pairs, so change both together.
                        dbVal = dbVal.SetBitsValue(0, 5, resEquipInfo.Awake)
                            .SetBitsValue(6, 5, resEquipInfo.Star)
                            .SetBitsValue(11, 10, resEquipInfo.Level)
                            .SetBitsValue(21, 6, resEquipInfo.Quality)
                            .SetBitsValue(27, 4, resEquipInfo.SLevel);

                        if (resEquipInfo.Quality.IsQualityGreaterOrEqual(Quality.Gold))
                        {
                            self.RefreshGoldEquip(eType);
                        }
                    }
                    else if (resEquipInfo != null)
                    {
                        DA.LogResonanceEquip(self.Domain.Player, (int)eType, resEquipInfo.Level, resEquipInfo.Quality, resEquipInfo.Awake, resEquipInfo.SLevel, resEquipInfo.Star);
                    }

                    if (self.GetEquipValue((int)eType) != dbVal)
                    {
                        flag = true;
                        self.SetEquipInfo((int)eType, dbVal);
                    }
                }
                if (forceRefresh || flag) { self.TryRefreshResonateEquips(); }
                return;
            }

            // Before max mode, fewer than seven resonance heroes means no equip resonance at all.
            if ((self.Units?.Count ?? 0) < 7)
            {
                // flag2 is computed before the clear: it is true when at least one type still held
                // a non-zero value. Only in that case, or when forced, are the heroes refreshed.
                bool flag2 = false;
                foreach (var eType in GlobalConstant.EquipTypes)
                { flag2 = flag2 || self.GetEquipValue((int)eType) != 0; }
                self.ClearEquipQuality();
                if (forceRefresh || flag2) { self.TryRefreshResonateEquips(); }
                return;
            }

            flag = false;
            equipData = self.GetEquipData();
            foreach (var eType in GlobalConstant.EquipTypes)
            {
                equipData.TryGetValue(eType, out var equipInfo);
                int val = 0;
                // Same packing as the max-mode branch. Example: seven heroes, but one of them
                // lacks a gold-or-better item of this type, so Num is 6 and the stored value
                // becomes 0.
                if (equipInfo != null && equipInfo.Num >= 7)
                {
                    val = val.SetBitsValue(0, 5, equipInfo.Awake)
                        .SetBitsValue(6, 5, equipInfo.Star)
                        .SetBitsValue(11, 10, equipInfo.Level)
                        .SetBitsValue(21, 6, equipInfo.Quality)
                        .SetBitsValue(27, 4, equipInfo.SLevel);

                    if (equipInfo.Quality.IsQualityGreaterOrEqual(Quality.Gold))
                    {
                        self.RefreshGoldEquip(eType);
                    }
                }
                else if (equipInfo != null)
                {
                    DA.LogResonanceEquip(self.Domain.Player, (int)eType, equipInfo.Level, equipInfo.Quality, equipInfo.Awake, equipInfo.SLevel, equipInfo.Star);
                }

                if (self.GetEquipValue((int)eType) != val)
                {
                    flag = true;
                    self.SetEquipInfo((int)eType, val);
                }
            }
            if (forceRefresh || flag) { self.TryRefreshResonateEquips(); }
        }
        /// <summary>
        /// For each occupied unit slot, a write happens only when the group resolved by
        /// GetEquipGroup (stored, else configured for the hero's UnitId) is not positive. The write
        /// then persists the configured group for that hero.
        /// </summary>
        public static void RefreshGoldEquip(this ResonanceInfo self, EquipType type)
        {
            if (!self.Domain.Player.IsUnlockResonance()) return;

            var slotCnt = self.GetUnitSlotCount();
            for (int i = 0; i < slotCnt; i++)
            {
                long iid = self.GetUnit(i);
                var groupId = self.GetEquipGroup(type, iid);
                if (groupId <= 0)
                {
                    var unitEns = self.Domain.GetUnit(iid);
                    if (unitEns != null)
                    {
                        self.SetEquipGroup(type, iid, EquipResonanceConfigCategory.Instance.GetEquipResonanceGroup(unitEns.UnitId));
                    }
                }
            }
        }

        /// <summary>
        /// Before max mode, rebuilds Units from the seven highest-level heroes and sets the shared
        /// UnitLevel. If that level changed, the message is queued and slotted heroes are
        /// refreshed. Equip resonance is recomputed on every call.
        /// </summary>
        public static void RefreshHeroResonance(this ResonanceInfo self, bool unlockMax = true)
        {
            bool refresh = false;
            if (!self.Domain.IsUnlock(UnlockType.ResonanceMax))
            {
                (int level, List<long> units) result = self.Domain.UnitContainer.GetMaxLevelHeroes(7);
                // The existing list is reused and cleared rather than replaced, then written back
                // at the next write-back below.
                if (self.Units == null)
                {
                    self.Units = new List<string>();
                }
                else
                {
                    self.Units.Clear();
                }
                foreach (var iid in result.units)
                {
                    self.Units.Add(iid.UID());
                }
                self.Units = self.Units;

                var config = ETModel.SingleComponent<UnlockHelper>.Instance.GetConfig(UnlockType.ResonanceMax);
                // The max unlock happens here only when the caller allows it, the config is
                // enabled, the unlock is not done yet and the unit container reports it can be
                // reached at the configured value. UnitLevel then jumps to that value.
                if (unlockMax && !config.Disable && !self.Domain.IsUnlock(UnlockType.ResonanceMax) && self.Domain.UnitContainer.CanUnlockResonanceMax(config.UnlockValue))
                {
                    refresh = self.UnitLevel != config.UnlockValue;
                    self.UnitLevel = config.UnlockValue;
                    self.Domain.DoUnlock(UnlockType.ResonanceMax);
                }
                else if (result.units.Count < 7)
                {
                    // With fewer than seven heroes, the shared level falls back to 1.
                    refresh = self.UnitLevel != 1;
                    self.UnitLevel = 1;
                }
                else
                {
                    // Otherwise the shared level is the level returned together with the seven
                    // heroes.
                    refresh = self.UnitLevel != result.level;
                    self.UnitLevel = result.level;
                }
            }

            // refresh stays false whenever ResonanceMax is already unlocked, so in max mode this
            // method only recomputes equip resonance.
            if (refresh)
            {
                self.Domain.AddExtraMessage(80, self.UnitLevel);
                var slotCnt = self.Domain.ResonanceInfo.GetUnitSlotCount();
                for (int i = 0; i < slotCnt; i++)
                {
                    long iid = self.Domain.ResonanceInfo.GetUnit(i);
                    if (iid <= 0) continue;

                    var obj = self.Domain.GetUnit(iid);
                    if (obj == null) continue;

                    obj.RefreshResonance();
                }
            }

            self.RefreshEquipResonance();
        }

        /// <summary>
        /// Chooses up to seven holy items for resonance and derives HolyLevel from the lowest level
        /// among them. When the level changes or isForce is set, every hero tied to a slotted or
        /// resonating holy item is refreshed.
        /// </summary>
        public static void RefreshHolyResonance(this ResonanceInfo self, bool isForce = false)
        {
            if (!self.Domain.IsUnlock(UnlockType.HolyResonance)) return;

            if (self.HolyItems == null) { self.HolyItems = new List<int>(); }
            // The list was made non-null just above. It is cleared so the selection below starts
            // empty.
            self.HolyItems?.Clear();

            var validItems = new List<(int id, int level)>();
            var unitConfigs = HolyItemConfigCategory.Instance.Values;
            foreach (var unitConfig in unitConfigs)
            {
                var holyItem = self.Domain.GetHolyItem(unitConfig.Id);
                // Owned items with a non-negative level enter with that level. An unowned item
                // whose hero is Black quality or better enters with level -1, which later forces
                // HolyLevel to -1.
                if (holyItem != null && holyItem.Level >= 0)
                {
                    validItems.Add((holyItem.ID, holyItem.Level));
                }
                else
                {
                    var unit = self.Domain.UnitContainer.GetUnitByClassId(unitConfig.Id);
                    if (unit != null && unit.Quality.IsQualityGreaterOrEqual(Quality.Black))
                    { validItems.Add((unitConfig.Id, -1)); }
                }
            }
            validItems.SortQ(v => CompareUtil.HolyItemScoreSort(self.Domain, v), false);

            var minLevel = int.MaxValue;
            // Example: seven items with levels 25, 30, 22, 40, 20, 21 and 28 give minLevel 20, so
            // HolyLevel is 20. If one of them had level -1, or if only six items qualified,
            // HolyLevel would be -1.
            var count = Math.Min(validItems.Count, 7);
            for (int i = 0; i < count; i++)
            {
                minLevel = Math.Min(minLevel, validItems[i].level);
                self.HolyItems.Add(validItems[i].id);
            }
            // A minimum below 20 is stored as -1, the same marker GetHolyLevel returns.
            minLevel = minLevel < 20 ? -1 : minLevel;
            var holyLv = self.HolyLevel;
            self.HolyLevel = count >= 7 ? minLevel : -1;

            self.HolyItems = self.HolyItems;
            if (isForce || self.HolyLevel != holyLv)
            {
                // Heroes of items in all 20 holy slots are refreshed first, then heroes of the
                // seven resonance items. A hero in both groups is refreshed twice.
                var holySlotCnt = 20;
                for (int i = 0; i < holySlotCnt; i++)
                {
                    var item = self.GetHolyItem(i);
                    if (item > 0)
                    {
                        var units = self.Domain.GetUnitList(item);
                        if (units?.Count > 0)
                        {
                            foreach (var iid in units)
                            {
                                var obj = self.Domain.GetUnit(iid);
                                if (obj == null) continue;

                                obj.RefreshHoly();
                            }
                        }
                    }
                }

                foreach (var item in self.HolyItems)
                {
                    var units = self.Domain.GetUnitList(item);
                    if (units?.Count > 0)
                    {
                        foreach (var iid in units)
                        {
                            var obj = self.Domain.GetUnit(iid);
                            if (obj == null) continue;

                            obj.RefreshHoly();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only in max mode: recomputes the level cap. If the cap changed, resonating heroes and
        /// the team are refreshed and message 25 is queued.
        /// </summary>
        public static void RefreshLevelLimit(this ResonanceInfo self)
        {
            if (!self.Domain.IsUnlock(UnlockType.ResonanceMax)) return;

            var preLvLimit = self.UnitLimitLevel;
            self.UnitLimitLevel = self.Domain.UnitContainer.GetResonanceLevelLimit();
            if (preLvLimit != self.UnitLimitLevel)
            {
                self.TryRefreshResonateUnits();
                self.Domain.Team.Refresh();
                self.Domain.AddExtraMessage(25);
            }
        }

        /// <summary>
        /// Asks each slotted hero and both of its link partners to regrow, then does the same for
        /// every hero in Units. Returns true when at least one occupied slot was found before the
        /// first locked slot; heroes in Units do not affect the result.
        /// </summary>
        public static bool TryRefreshResonateUnits(this ResonanceInfo self)
        {
            var changed = false;
            var slotCnt = self.GetUnitSlotCount();
            for (int i = 0; i < slotCnt; i++)
            {
                // Slots unlock in order, so the scan stops at the first locked slot instead of
                // skipping it.
                if (!self.IsUnitSlotUnlock(i)) break;

                long iid = self.GetUnit(i);
                if (iid <= 0) continue;
                changed = true;

                //刷新英雄
                var unitEns = self.Domain.GetUnit(iid);
                unitEns?.RefreshGrow();
                //刷新缘分
                self.Domain.GetUnit(unitEns?.Linked ?? 0)?.RefreshGrow();
                self.Domain.GetUnit(unitEns?.Link ?? 0)?.RefreshGrow();
            }

            foreach (var iidStr in self.Units ?? new List<string>())
            {
                var unitEns = self.Domain.GetUnit(iidStr.UID());
                unitEns?.RefreshGrow();
                //刷新缘分
                self.Domain.GetUnit(unitEns?.Linked ?? 0)?.RefreshGrow();
                self.Domain.GetUnit(unitEns?.Link ?? 0)?.RefreshGrow();
            }

            return changed;
        }

        /// <summary>
        /// Same scan as TryRefreshResonateUnits, but each hero rebuilds all of its equipment
        /// instead of its growth. Link partners are not touched.
        /// </summary>
        public static bool TryRefreshResonateEquips(this ResonanceInfo self)
        {
            bool changed = false;

            var slotCnt = self.GetUnitSlotCount();
            for (int i = 0; i < slotCnt; i++)
            {
                if (!self.IsUnitSlotUnlock(i)) break;

                long iid = self.GetUnit(i);
                if (iid <= 0) continue;
                changed = true;

                var unitEns = self.Domain.GetUnit(iid);
                if (unitEns == null) continue;
                unitEns.RefreshAllEquips();
            }

            foreach (var iidStr in self.Units ?? new List<string>())
            {
                var unitEns = self.Domain.GetUnit(iidStr.UID());
                unitEns?.RefreshAllEquips();
            }

            return changed;
        }

        #endregion

        #region 解锁最大化共鸣

        /// <summary>
        /// Moves slot contents to max-mode layout. It relies on GetUnitMaxSlot already returning
        /// 27; otherwise writes to slots 20 and above fail the range check and are dropped.
        /// </summary>
        public static void UnlockResonanceMax(this ResonanceInfo self)
        {
            var slotCnt = self.GetUnitSlotCount();
            // Runs from the last slot down to 0 so that moving slot i to i + 7 never overwrites a
            // slot that has not been read yet. An ascending loop would copy slot 0 into 7 before
            // slot 7 was moved.
            for (int i = slotCnt - 1; i >= 0; i--)
            {
                var iid = self.GetUnit(i);
                self.SetUnitSlot(i + 7, iid);
                var existCD = self.GetUnitSlotCool(i);
                if (i < 7) { self.SetSlotCool((int)SlotType.Unit, i, 0); }
                // A cooldown still running is carried to the new slot and an expired one becomes
                // 0. The first seven slots lose their cooldown because the resonance heroes go
                // there.
                self.SetSlotCool((int)SlotType.Unit, i + 7, existCD >= DateMgr.Game.Now ? existCD : 0);
                self.SetUnitSlotFlag(i + 7);
            }
            // The first seven Units entries take slots 0 to 6, and each of those heroes has its
            // own Level reset to 1. The list is then emptied, since these heroes now live in
            // slots.
            for (int i = 0; i < 7; i++)
            {
                if (self.Units?.Count > i)
                {
                    self.SetUnitSlot(i, self.Units[i].UID());
                    self.SetUnitSlotFlag(i);
                    if (self.Domain.UnitContainer.GetUnit(self.Units[i]) is var unitEns && unitEns != null)
                    { unitEns.Level = 1; }
                }
            }
            self.Units?.Clear();
            self.Units = self.Units;
        }

        #endregion

        #region 功能方法

        public static void Awake(this ResonanceInfo self)
        {

        }

        /// <summary>
        /// The three methods below only pass the stored level, cap and step to ResonanceLevelRule.
        /// </summary>
        public static int GetEffectiveUnitLevel(this ResonanceInfo self) => ResonanceLevelRule.GetEffectiveLevel(self.UnitLevel, self.UnitLimitLevel);

        public static int GetEffectiveUnitLevelStep(this ResonanceInfo self) => ResonanceLevelRule.GetEffectiveLevelStep(self.UnitLevel, self.UnitLimitLevel, self.UnitResLevelStep);

        public static bool IsUnitLevelFrozen(this ResonanceInfo self) => ResonanceLevelRule.IsFrozen(self.UnitLevel, self.UnitLimitLevel, self.UnitResLevelStep);

        /// <summary>
        /// Returns 4 when frozen or capped, 2 at the top config level or at 905, 1 when the current
        /// config is directly followed by step 0 of the next level, and 0 otherwise. Example:
        /// current config Id 100 and next-level config Id 101 give 1.
        /// </summary>
        public static int GetResonateUpgradeType(this ResonanceInfo self)
        {
            int level = self.UnitLevel;
            int step = self.UnitResLevelStep;
            var config = UnitGrowFactorConfigCategory.Instance.GetConfig(level, step);
            var maxConfig = UnitGrowFactorConfigCategory.Instance.GetMax();
            var type = 0;
            if (self.IsUnitLevelFrozen() || self.UnitLimitLevel > 0 && config.Level >= self.UnitLimitLevel)
            { type = 4; }
            else if (config.Level >= maxConfig.Level || config.Level >= 905)
            { type = 2; }
            else
            {
                var nextConfig = UnitGrowFactorConfigCategory.Instance.GetConfig(level + 1, 0);
                if (config.Id == nextConfig.Id - 1)
                {//下一等级
                    type = 1;
                }
            }
            return type;
        }

        /// <summary>
        /// A missing cooldown dictionary or key reads as 0, which every comparison with the game
        /// clock treats as already expired.
        /// </summary>
        public static int GetUnitSlotCool(this ResonanceInfo self, int slot) => self.SlotCool?.QueryInt(GetSlotCoolKey((int)SlotType.Unit, slot)) ?? 0;

        /// <summary>
        /// Returns 0 for an empty or missing slot. That is why callers skip ids of 0 or below.
        /// </summary>
        public static long GetUnit(this ResonanceInfo self, int slot)
        {
            if (self.SlotData == null) return 0;
            var iidStr = self.SlotData.QueryString(GetSlotKey((int)SlotType.Unit, slot));
            if (!string.IsNullOrEmpty(iidStr))
            { return iidStr.UID(); }
            return 0;
        }

        /// <summary>
        /// Returns the first slot holding iid, or -1 when it is in no slot.
        /// </summary>
        public static int GetUnitSlot(this ResonanceInfo self, long iid)
        {
            if (self.SlotData == null) return -1;
            var unitCnt = self.GetUnitSlotCount();
            for (int i = 0; i < unitCnt; i++)
            {
                var obj = self.GetUnit(i);
                if (obj == iid)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetHolySlot(this ResonanceInfo self, int unitId)
        {
            if (self.SlotData == null) return -1;
            var holyCnt = self.GetHolySlotCount();
            for (int i = 0; i < holyCnt; i++)
            {
                var obj = self.GetHolyItem(i);
                if (obj == unitId)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetHolyItem(this ResonanceInfo self, int slot)
        {
            if (self.SlotData == null) return 0;
            return self.SlotData.QueryInt(GetSlotKey((int)SlotType.Holy, slot));
        }

        /// <summary>
        /// The unit slot maximum, further capped by the value GetTotalUnitSlotFlag derives from the
        /// slot flags.
        /// </summary>
        public static int GetUnitSlotCount(this ResonanceInfo self)
        {
            var maxSlot = GetUnitMaxSlot(self.Domain);
            return Math.Min(maxSlot, self.GetTotalUnitSlotFlag(maxSlot));
        }

        public static int GetHolySlotCount(this ResonanceInfo self)
        {
            // Example: HolyLevel 35 gives addSlot (35 - 20) / 5 = 3 and no core, so 4 slots.
            // HolyLevel 50 with a core Slot of 2 gives 1 + 2 + 6 = 9. The total is capped at 20.
            var core = self.HolyLevel >= 40 ? HolyItemResonanceLvConfigCategory.Instance.Get(self.HolyCoreLevel) : null;
            var addSlot = self.HolyLevel > 20 ? (self.HolyLevel - 20) / 5 : 0;
            return Math.Min(20, 1 + (core?.Slot ?? 0) + addSlot);
        }

        public static int GetHolySlotCool(this ResonanceInfo self, int slot) => self.SlotCool?.QueryInt(GetSlotCoolKey((int)SlotType.Holy, slot)) ?? 0;

        /// <summary>
        /// A stored group that is not positive falls back to the configured group for the hero's
        /// UnitId. A missing hero looks up UnitId 0.
        /// </summary>
        public static int GetEquipGroup(this ResonanceInfo self, EquipType equipType, long unitIID)
        {
            var groupId = self.GoldEquips?.QueryInt($"{equipType}{unitIID.UID()}") ?? 0;
            if (groupId <= 0)
            {
                groupId = EquipResonanceConfigCategory.Instance.GetEquipResonanceGroup(self.Domain?.GetUnit(unitIID)?.UnitId ?? 0);
            }
            return groupId;
        }

        public static int GetHolyLevel(this ResonanceInfo self)
        {
            if (self.HolyLevel < 20)
            {
                return -1;
            }
            return self.HolyLevel;
        }

        public static bool IsHolyLevelAvaliable(this ResonanceInfo self)
        {
            return self.HolyLevel >= 20;
        }

        /// <summary>
        /// Decodes the stored packed value. Num is always 0 in the result, because the count is not
        /// packed.
        /// </summary>
        public static ResonanceEquipInfo GetEquipInfo(this ResonanceInfo self, EquipType equipType)
        {
            var val = self.GetEquipValue((int)equipType);
            return GetEquipInfo(val);
        }

        /// <summary>
        /// Normal mode aggregates over Units, max mode over the unit slots.
        /// </summary>
        public static Dictionary<EquipType, ResonanceEquipInfo> GetEquipData(this ResonanceInfo self)
        {
            if (!self.Domain.Player.IsUnlockResonanceMax())
            { return self.GetNormalEquipData(); }
            else { return self.GetMaxEquipData(); }
        }

        /// <summary>
        /// For each equip type, takes every gold-or-better item worn by the first seven Units
        /// heroes whose quality star is at least 10. The result keeps the lowest quality and the
        /// minimum of each stat, and Num counts the contributing heroes.
        /// </summary>
        private static Dictionary<EquipType, ResonanceEquipInfo> GetNormalEquipData(this ResonanceInfo self)
        {
            var dict = new Dictionary<EquipType, ResonanceEquipInfo>();
            for (int i = 0; i < 7; i++)
            {
                var ens = self.Units?.Count > i ? self.Domain.GetUnit(self.Units[i].UID()) : null;
                if (ens != null)
                {
                    var quality = SingleComponent<CollectionUtil>.Instance.GetHeroQualityStar(ens.Quality);
                    if (quality >= 10)
                    {
                        foreach (var eType in GlobalConstant.EquipTypes)
                        {
                            var guid = ens.GetEquip(eType);
                            if (ens.Domain.GetHeroEquip(guid) is var equipEns && equipEns != null)
                            {
                                var eQuality = equipEns.GetQuality();
                                if (eQuality.IsQualityGreaterOrEqual(Quality.Gold))
                                {
                                    if (dict.TryGetValue(eType, out var eRInfo))
                                    {
                                        if (eQuality.IsQualitySmaller(eRInfo.Quality))
                                        { eRInfo.Quality = eQuality; }
                                        eRInfo.Num++;
                                        eRInfo.Level = Math.Min(eRInfo.Level, equipEns.Level);
                                        eRInfo.Star = Math.Min(eRInfo.Star, equipEns.Star);
                                        eRInfo.Awake = Math.Min(eRInfo.Awake, equipEns.Awake);
                                        eRInfo.SLevel = Math.Min(eRInfo.SLevel, equipEns.SLevel);
                                    }
                                    else
                                    {
                                        eRInfo = ResonanceEquipInfo.Craate(eQuality, 1, equipEns.Level, equipEns.Star, equipEns.Awake, equipEns.SLevel);
                                        dict.Add(eType, eRInfo);
                                    }
                                    eRInfo.SourceUnits.Add(ens.IID);
                                    eRInfo.SourceEquips.Add(equipEns.IID);
                                }
                            }
                        }
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Groups gold-or-better items of qualifying slotted heroes by type, sorts each group best
        /// first with CompareEquipGrow, and aggregates the top seven as minimums. Num is the full
        /// group size and is not capped at seven, so RefreshEquipResonance's check of at least 7
        /// sees every qualifying item.
        /// </summary>
        private static Dictionary<EquipType, ResonanceEquipInfo> GetMaxEquipData(this ResonanceInfo self)
        {
            //每个英雄金装以上装备分类
            var equipGrow = new Dictionary<EquipType, List<HeroEquipEns>>();
            var len = self.GetUnitSlotCount();
            for (int i = 0; i < len; i++)
            {
                var ens = self.Domain.GetUnit(self.GetUnit(i));
                if (ens != null)
                {
                    var quality = SingleComponent<CollectionUtil>.Instance.GetHeroQualityStar(ens.Quality);
                    if (quality >= 10)
                    {
                        foreach (var eType in GlobalConstant.EquipTypes)
                        {
                            var guid = ens.GetEquip(eType);
                            if (self.Domain.GetHeroEquip(guid) is var equipEns && equipEns != null)
                            {
                                var eQuality = equipEns.GetQuality();
                                if (eQuality.IsQualityGreaterOrEqual(Quality.Gold))
                                {
                                    if (!equipGrow.TryGetValue(eType, out var list))
                                    {
                                        list = new List<HeroEquipEns>();
                                        equipGrow.Add(eType, list);
                                    }
                                    list.Add(equipEns);
                                }
                            }
                        }
                    }
                }
            }

            var dict = new Dictionary<EquipType, ResonanceEquipInfo>();
            foreach (var eGrop in equipGrow)
            {
                var list = eGrop.Value;
                list.SortQ(CompareEquipGrow, true);
                ResonanceEquipInfo rEGrop = null;
                var num = Math.Min(list.Count, 7);
                for (int i = 0; i < num; i++)
                {
                    var equipEns = list[i];
                    var quality = equipEns.GetQuality();
                    if (rEGrop == null)
                    {
                        rEGrop = ResonanceEquipInfo.Craate(quality, list.Count, equipEns.Level, equipEns.Star, equipEns.Awake, equipEns.SLevel);
                        dict.Add(eGrop.Key, rEGrop);
                    }
                    else
                    {
                        if (quality.IsQualitySmaller(rEGrop.Quality))
                        { rEGrop.Quality = quality; }
                        rEGrop.Level = Math.Min(rEGrop.Level, equipEns.Level);
                        rEGrop.Star = Math.Min(rEGrop.Star, equipEns.Star);
                        rEGrop.Awake = Math.Min(rEGrop.Awake, equipEns.Awake);
                        rEGrop.SLevel = Math.Min(rEGrop.SLevel, equipEns.SLevel);
                    }
                    rEGrop.SourceUnits.Add(equipEns.Equiper);
                    rEGrop.SourceEquips.Add(equipEns.IID);
                }
            }

            return dict;
        }

        /// <summary>
        /// Orders higher quality first, then higher star, level, awake and special level. Equal
        /// items fall back to IID order, which keeps the choice of the top seven stable.
        /// </summary>
        private static int CompareEquipGrow(HeroEquipEns lhs, HeroEquipEns rhs)
        {
            var lQ = lhs.GetQuality();
            var rQ = rhs.GetQuality();
            if (SingleComponent<CollectionUtil>.Instance.IsQualityGreater(lQ, rQ)) { return -1; }
            if (SingleComponent<CollectionUtil>.Instance.IsQualitySmaller(lQ, rQ)) { return 1; }
            if (lhs.Star != rhs.Star) { return rhs.Star - lhs.Star; }
            if (lhs.Level != rhs.Level) { return rhs.Level - lhs.Level; }
            if (lhs.Awake != rhs.Awake) { return rhs.Awake - lhs.Awake; }
            if (lhs.SLevel != rhs.SLevel) { return rhs.SLevel - lhs.SLevel; }
            return lhs.IID.CompareTo(rhs.IID);
        }

        /// <summary>
        /// slotCount 0 makes every slot out of range.
        /// </summary>
        public static bool IsSlotInRange(int slot, int slotCount) => slot >= 0 && slot < slotCount;

        /// <summary>
        /// Compares each stored value with the UID string of iid. Ids of 0 or below never match.
        /// </summary>
        public static bool ContainsUnitSlotValue(this DData slotData, long iid, int slotCount)
        {
            if (slotData == null || iid <= 0) return false;
            var iidStr = iid.UID();
            for (int i = 0; i < slotCount; i++)
            {
                if (slotData.QueryString(GetSlotKey((int)SlotType.Unit, i)) == iidStr) return true;
            }
            return false;
        }

        public static bool ContainsHolySlotValue(this DData slotData, int itemId, int slotCount)
        {
            if (slotData == null || itemId <= 0) return false;
            for (int i = 0; i < slotCount; i++)
            {
                if (slotData.QueryInt(GetSlotKey((int)SlotType.Holy, i)) == itemId) return true;
            }
            return false;
        }

        /// <summary>
        /// Slots 0 and 1 are unlocked whenever they are in range. Higher slots depend on their
        /// stored flag.
        /// </summary>
        public static bool IsUnitSlotUnlock(this ResonanceInfo self, int slot)
        {
            if (!IsSlotInRange(slot, self.GetUnitSlotCount())) return false;

            if (slot < 2) return true;

            return self.GetUnitSlotFlag(slot);
        }

        public static bool IsHolySlotUnlock(this ResonanceInfo self, int slot)
        {
            if (!IsSlotInRange(slot, self.GetHolySlotCount())) return false;
            return true;
        }

        /// <summary>
        /// Returns null only when the slot is in range, still locked and the slot before it is
        /// unlocked, so slots unlock strictly one after another.
        /// </summary>
        public static string CheckUnlock(this ResonanceInfo self, int slot)
        {
            if (!IsSlotInRange(slot, GetUnitMaxSlot(self.Domain))) return "Data_Error";
            if (slot < 2) { return "Unit_Resonate_Unlocked"; }
            if (self.IsUnitSlotUnlock(slot)) return "Unit_Resonate_Unlocked";
            if (!self.IsUnitSlotUnlock(slot - 1)) return "Unit_Resonate_UnlockFront";
            return null;
        }

        public static string CheckSlotOnUnit(this ResonanceInfo self, int slot, long iid)
        {
            if (!self.IsUnitSlotUnlock(slot)) return "Unit_Resonate_Lock";
            if (self.CheckUnit(iid)) return "Unit_Resonate_UnitOnSlot";
            // A cooldown later than the current game time blocks placing a hero.
            if (self.GetUnitSlotCool(slot) > DateMgr.Game.Now) return "Unit_Resonate_Cool";
            return null;
        }

        public static string CheckSlotOffUnit(this ResonanceInfo self, int slot)
        {
            if (!self.IsUnitSlotUnlock(slot)) return "Unit_Resonate_Lock";
            if (self.GetUnit(slot) <= 0) return "Unit_Resonate_NoUnit";
            return null;
        }

        public static string CheckSlotCoolTime(this ResonanceInfo self, int slot)
        {
            if (!self.IsUnitSlotUnlock(slot)) return "Unit_Resonate_Lock";
            var unitCool = self.GetUnitSlotCool(slot);
            if (DateMgr.Game.Now >= unitCool) return "Unit_Resonate_CoolFinish";
            // Remaining time is rounded up to whole blocks of 3600 and charged 10 diamonds per
            // block. Example: 3601 remaining gives 1 + 1 = 2 blocks, which costs 20.
            var diff = (unitCool - DateMgr.Game.Now) / 3600 + ((unitCool - DateMgr.Game.Now) % 3600 > 0 ? 1 : 0);
            if (!self.Domain.CheckDiamond(diff * 10))
            { return "NotEnough_Diamond"; }
            return null;
        }

        /// <summary>
        /// Checks run in order: holy level, then ownership or hero quality, then the item's own
        /// level, then slot lock, duplicate, and cooldown. The first failure decides the returned
        /// key.
        /// </summary>
        public static string CheckSlotOnHoly(this ResonanceInfo self, int slot, int unitID)
        {
            if (!self.IsHolyLevelAvaliable()) { return "Unit_Resonate_HolyCore_Lock"; }
            var holyItem = self.Domain.GetHolyItem(unitID);
            if (holyItem == null)
            {
                var unit = self.Domain.UnitContainer.GetUnitByClassId(unitID);
                var unitQua = unit.GetLinkUnitQuality();
                if (unitQua.IsQualitySmaller(Quality.Black)) { return "HolyItem_UnLock"; }
            }
            // Items with a level of 0 or more are picked by RefreshHolyResonance itself and cannot
            // be slotted by hand.
            if (holyItem?.Level >= 0) { return "Unit_Resonate_Holy_CantOn"; }

            if (!self.IsHolySlotUnlock(slot)) return "Unit_Resonate_Lock";
            if (self.CheckHolyItem(unitID)) return "Unit_Resonate_HolyOnSlot";
            if (self.GetHolySlotCool(slot) > DateMgr.Game.Now) return "Unit_Resonate_Cool";
            return null;
        }

        public static string CheckSlotOffHoly(this ResonanceInfo self, int slot)
        {
            if (!self.IsHolySlotUnlock(slot)) return "Unit_Resonate_Lock";
            if (self.GetHolyItem(slot) <= 0) return "Unit_Resonate_NoHoly";
            return null;
        }

        public static string CheckHolySlotCoolTime(this ResonanceInfo self, int slot)
        {
            if (!IsSlotInRange(slot, self.GetHolySlotCount())) return "Unit_Resonate_Lock";
            var unitCool = self.GetHolySlotCool(slot);
            if (DateMgr.Game.Now >= unitCool) return "Unit_Resonate_CoolFinish";
            var diff = (unitCool - DateMgr.Game.Now) / 3600 + ((unitCool - DateMgr.Game.Now) % 3600 > 0 ? 1 : 0);
            if (!self.Domain.CheckDiamond(diff * 10))
            { return "NotEnough_Diamond"; }
            return null;
        }

        /// <summary>
        /// Upgrading the core needs seven resonance items, a holy level of at least 40, a core
        /// level below the config's MaxId, and both optional costs. A cost item id of 0 or below
        /// means there is no cost.
        /// </summary>
        public static string CheckHolyUpgrade(this ResonanceInfo self)
        {
            if ((self.HolyItems?.Count ?? 0) < 7)
            { return "Unit_Resonate_HolyCore_Lock"; }
            if (!self.IsHolyLevelAvaliable())
            { return "Unit_Resonate_HolyCore_Lock"; }
            if (self.GetHolyLevel() < 40)
            { return "Unit_Resonate_HolyCore_LevelLock"; }
            if (self.HolyCoreLevel >= HolyItemResonanceLvConfigCategory.Instance.MaxId) { return "Unit_Resonate_Max_Level"; }
            var toLv = self.HolyCoreLevel + 1;
            var config = HolyItemResonanceLvConfigCategory.Instance.Get(toLv);
            if (config.CostItem1 > 0 && !self.Domain.CheckCost(config.CostItem1, config.CostNum1))
            { return "NotEnough_Item"; }
            if (config.CostItem2 > 0 && !self.Domain.CheckCost(config.CostItem2, config.CostNum2))
            { return "NotEnough_Item"; }
            return null;
        }

        /// <summary>
        /// In max mode, only slots 0 to 6 count as core resonance. Before that, membership in Units
        /// counts.
        /// </summary>
        public static bool CheckResonanceUnit(this ResonanceInfo self, long iid)
        {
            if (iid <= 0) return false;
            if (self.Domain.Player.IsUnlockResonanceMax())
            {
                var index = self.GetUnitSlot(iid);
                return index >= 0 && index < 7;
            }
            else
            {
                return self.Units?.Contains(iid.UID()) ?? false;
            }
        }

        public static bool CheckUnit(this ResonanceInfo self, long iid)
        {
            return ContainsUnitSlotValue(self.SlotData, iid, self.GetUnitSlotCount());
        }

        /// <summary>
        /// True when the slot exists and is empty.
        /// </summary>
        public static bool CheckUnitSlot(this ResonanceInfo self, int slot) => IsSlotInRange(slot, self.GetUnitSlotCount()) && self.GetUnit(slot) <= 0;

        public static bool CheckResonanceHolyItem(this ResonanceInfo self, int itemId)
        {
            return self.HolyItems?.Contains(itemId) ?? false;
        }

        public static bool CheckHolyItem(this ResonanceInfo self, int itemId)
        {
            return ContainsHolySlotValue(self.SlotData, itemId, self.GetHolySlotCount());
        }

        public static string CheckUnitEquipGroup(this ResonanceInfo self, long unitIID, int group)
        {
            var config = EquipGroupSkillConfigCategory.Instance.Get(group);
            if (config == null) { return "Unit_Resonate_EquipGroup_Empty"; }
            if (!self.UnitInResonance(unitIID)) { return "Unit_Resonate_NoUnit"; }
            return null;
        }

        /// <summary>
        /// True for a hero either among the core seven or in any unit slot.
        /// </summary>
        public static bool UnitInResonance(this ResonanceInfo self, long iid)
        {
            return self.CheckResonanceUnit(iid) || self.CheckUnit(iid);
        }

        public static bool HolyInResonance(this ResonanceInfo self, int unitId)
        {
            return self.CheckResonanceHolyItem(unitId) || self.CheckHolyItem(unitId);
        }

        /// <summary>
        /// Cached key strings: 27 unit entries, matching the max-mode slot limit, and 20 holy
        /// entries.
        /// </summary>
        static readonly string[] s_UnitSlotKeys = CreateSlotKeys("u", 27);
        static readonly string[] s_HolySlotKeys = CreateSlotKeys("h", 20);
        static readonly string[] s_UnitSlotCoolKeys = CreateSlotKeys("ut", 27);
        static readonly string[] s_HolySlotCoolKeys = CreateSlotKeys("ht", 20);

        public static string GetSlotKey(int kind, int slot)
        {
            // An unknown kind falls back to the unit slot keys.
            return kind switch
            {
                (int)SlotType.Unit => GetCachedSlotKey(s_UnitSlotKeys, "u", slot),
                (int)SlotType.Holy => GetCachedSlotKey(s_HolySlotKeys, "h", slot),
                _ => GetCachedSlotKey(s_UnitSlotKeys, "u", slot),
            };
        }

        public static string GetSlotCoolKey(int kind, int slot)
        {
            // An unknown kind falls back to the holy cooldown keys here, unlike GetSlotKey.
            return kind switch
            {
                (int)SlotType.Unit => GetCachedSlotKey(s_UnitSlotCoolKeys, "ut", slot),
                (int)SlotType.Holy => GetCachedSlotKey(s_HolySlotCoolKeys, "ht", slot),
                _ => GetCachedSlotKey(s_HolySlotCoolKeys, "ht", slot),
            };
        }

        private static string[] CreateSlotKeys(string prefix, int count)
        {
            var keys = new string[count];
            for (int i = 0; i < count; i++)
            {
                keys[i] = $"{prefix}{i}";
            }
            return keys;
        }

        private static string GetCachedSlotKey(string[] keys, string prefix, int slot)
        {
            // The uint cast turns a negative slot into a huge value, so both negative and
            // too-large slots fall through to building a fresh string instead of indexing.
            return (uint)slot < (uint)keys.Length ? keys[slot] : $"{prefix}{slot}";
        }

        /// <summary>
        /// 20 unit slots, plus 7 once the player has the max unlock.
        /// </summary>
        public static int GetUnitMaxSlot(Role role)
        {
            return 20 + (role.Player.IsUnlockResonanceMax() ? 7 : 0);
        }

        public static ResonanceEquipInfo GetEquipInfo(this int value)
        {
            // A value of 0 decodes straight to an all-zero info without reading any bits.
            if (value == 0) return ResonanceEquipInfo.Craate(0, 0, 0, 0, 0, 0);
            var awake = value.GetBitsValue(0, 5);
            var star = value.GetBitsValue(6, 5);
            var level = value.GetBitsValue(11, 10);
            var qual = value.GetBitsValue(21, 6);
            var sLv = value.GetBitsValue(27, 4);
            return ResonanceEquipInfo.Craate(qual, 0, level, star, awake, sLv);
        }

        #endregion
    }
}
