/*
 * Runs one-time data repairs on a player Role, each gated by its own integer key passed to
 * SerProfile.TrySetFixed, and each body runs only when that call returns true. Execute is the
 * entry point and calls the repairs in a fixed order. Shop repairs regenerate the goods of one
 * unlocked shop. The emblem repairs reconcile emblem Equiper fields with unit emblem slots from
 * both sides. Other repairs upload attack and guard team data to a remote service, rebuild one
 * profit attribute from adventure configs, reinsert boss damage into a ranking, and trim theme 0
 * skill slot lists to four entries.
 */
using System.Collections.Generic;
using ETModel;
using Supper.Core;

namespace ETHotfix
{
    public static class RepairRenmeDor
    {
        /// <summary>
        /// Keys passed to SerProfile.TrySetFixed; each repair is tied to one value, so two repairs
        /// sharing a value would share the same flag.
        /// </summary>
        public const int KeyExample = 0;
        public const int UploadTeam20260122 = 3;
        public const int RewardBoardMaxPoints = 4;
        public const int UnitEmblem = 5;
        public const int UnitEmblem2 = 6;
        public const int UnitEmblem3 = 7;
        public const int UnitEmblem4 = 8;
        public const int RefreshZoneCupShop20260211 = 9;
        public const int RefreshThemeBoss = 10;
        public const int UnitEmblem5 = 11;
        public const int RefreshTeam260326 = 12;
        public const int RefreshRaceShop20260427 = 13;
        public const int RefreshTrialTowerLevel = 14;
        public const int RepairCollectionSkillKey = 15;
        public const int RepairCollectionAndCastleSkillKey = 16;
        public const int RepairDrawScoreReward = 17;
        public const int RepairJobTrialBoxKey = 18;
        public const int RefreshRaceShop260724 = 19;
        public const int RefreshRaceShop260828 = 20;
    
        /// <summary>
        /// RepairRefreshRaceShop is called twice with different keys, so each call is gated
        /// separately and the shop can be refreshed by either key. The emblem repairs run in key
        /// order: 2 and 3 set Equiper from slot 0, 4 removes duplicates across slots, and 5 clears
        /// owners that no longer exist.
        /// </summary>
        public static void Execute(Role self)
        {
            RepairUploadTeamTeam(self, UploadTeam20260122);//补上传队伍信息
            RepairRewardBoardMaxPoints(self, RewardBoardMaxPoints);//补充功能开启所需的积分上限属性
            RepairUnitEmblem(self, UnitEmblem);//修正配置的徽章装备位置
            RepairUnitEmblem2(self, UnitEmblem2);//修正装备位置-解除装备
            RepairUnitEmblem3(self, UnitEmblem3);//修正装备位置-解除装备之没有的徽章
            RepairUnitEmblem4(self, UnitEmblem4);//修正装备位置-解除装备之重叠的徽章只保留一个
            RepairRefreshZoneCupShop(self, RefreshZoneCupShop20260211);
            RepairThemeBossDamage(self, RefreshThemeBoss);
            RepairUnitEmblem5(self, UnitEmblem5);
            RepairRefreshRaceShop(self, RefreshRaceShop20260427);
            RepairCollectionSkill(self, RepairCollectionSkillKey);
            RepairCollectionAndCastleSkill(self, RepairCollectionAndCastleSkillKey);
            RepairDorneTra.RepairDrawScoreRewardMail(self, RepairDrawScoreReward);
            RepairDorneTra.RepairJobTrialBox(self, RepairJobTrialBoxKey, "英魂大陸獎勵補發", "本次英魂大陸玩法優化調整，針對過往進度符合條件的層級寶箱獎勵已進行追溯補發，相關獎勵已寄送至郵件，請記得領取！");
            RepairRefreshRaceShop(self, RefreshRaceShop260828);
        }

        /// <summary>
        /// Only consumes the key and does no other work.
        /// </summary>
        public static void RepairExample(Role self, int key)
        {
            self.SerProfile.TrySetFixed(key);
        }

        /// <summary>
        /// TrySetFixed runs before the unlock and null checks. If the shop is locked or missing,
        /// the key is still used up and the refresh is not retried later.
        /// </summary>
        public static void RepairRefreshRaceShop(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key)) return;
            if (self.IsUnlock(UnlockType.RaceShop))
            {
                // The shop container is indexed by the enum value cast to int.
                PlayShop race = self.Shops.Get((int)EPlayShop.竞技支线);
                if (race == null) return;
                race.RefreshShopGood();
            }
        }

        public static void RepairRefreshZoneCupShop(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key)) return;
            if (self.IsUnlock(UnlockType.ZoneCupShop))
            {
                PlayShop zoneCupShop = self.Shops.Get((int)EPlayShop.异域杯赛支线活动商店);
                if (zoneCupShop == null)
                {
                    return;
                }
                zoneCupShop.RefreshShopGood();
            }
        }

        /// <summary>
        /// Same pattern as the race shop, applied to the GodFall shop and its unlock type.
        /// </summary>
        public static void RepairRefreshGodFallShop(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key)) return;
            if (self.IsUnlock(UnlockType.GodFallShop))
            {
                PlayShop godFall = self.Shops.Get((int)EPlayShop.神陨支线商店);
                if (godFall == null) return;
                godFall.RefreshShopGood();
            }
        }

        /// <summary>
        /// Uploads the attack team first, then the guard team. A missing attack team returns before
        /// the guard team is looked up.
        /// </summary>
        public static async void RepairUploadTeamTeam(this Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key)) return;

            //进攻
            TeamEns team = self.GetTeam(TeamType.Attack);
            if (team == null) return;
            UploadTeamData(self, team);

            //防守
            TeamEns guardTeam = self.GetTeam(TeamType.Guard);
            if (guardTeam == null) return;
            UploadTeamData(self, guardTeam);
        }

        /// <summary>
        /// Builds a flat DData payload with the role guid, team power, number and shape, plus
        /// optional unit entries, then awaits DA.SendLineArray.
        /// </summary>
        private static async void UploadTeamData(Role self, TeamEns teamEns)
        {
            DData sendData = new DData();
            sendData.Set("guid", self.Guid);
            sendData.Set("linepower", teamEns.Power.ToString());
            sendData.Set("linenum", teamEns.No.ToString());
            sendData.Set("castle", $"{teamEns.Shape}");
            // Each unit is sent as a nested DData of unit id and power. The Army position goes
            // under "army", Pioneer under "armor" and Guard under "turret".
            UnitEns army = teamEns.GetUnit(UnitPosType.Army);
            if (army != null)
            {
                sendData.Set("army", (new DData($"{army.UnitId}", $"{army.Power}")).ToString());
            }
            UnitEns armor = teamEns.GetUnit(UnitPosType.Pioneer);
            if (armor != null)
            {
                sendData.Set("armor", (new DData($"{armor.UnitId}", $"{armor.Power}")).ToString());
            }
            UnitEns turret = teamEns.GetUnit(UnitPosType.Guard);
            if (turret != null)
            {
                sendData.Set("turret", (new DData($"{turret.UnitId}", $"{turret.Power}")).ToString());
            }
            DData heroDate = new DData();
            DData pioneerDate = new DData();
            // IID2Slot keys are treated as unit IIDs, and units the role no longer holds are
            // skipped. Charger units go into the "pioneer" group and Guard units into "hero", each
            // keyed by UnitId with the value "level:quality:power". For example, level 30, quality
            // 4 and power 12000 gives "30:4:12000". Other unit types are left out.
            foreach (var value in teamEns.IID2Slot)
            {
                var unit = self.GetUnit(value.Key);
                if (unit == null) continue;
                UnitType unitType = unit.Config().UnitType;
                switch (unitType)
                {
                    case UnitType.Charger:
                        pioneerDate.Add($"{unit.UnitId}", $"{unit.Level}:{unit.Quality}:{unit.Power}");
                        break;
                    case UnitType.Guard:
                        heroDate.Add($"{unit.UnitId}", $"{unit.Level}:{unit.Quality}:{unit.Power}");
                        break;
                }
            }
            // Empty groups are not written, so the payload only carries a group key when at least
            // one matching unit exists.
            if (heroDate.Count > 0)
                sendData.Set("hero", heroDate.ToString());
            if (pioneerDate.Count > 0)
                sendData.Set("pioneer", pioneerDate.ToString());
            //把队伍信息上传
            DData resultData = await DA.SendLineArray(sendData);
            if (resultData.QueryInt("code", 0) != 200)
            {
                Log.Error($"Send LineArray failed : [ guid : {self.Guid}, result : {resultData.ToString()} ]");
            }
        }

        /// <summary>
        /// Rebuilds the attribute from scratch: it is set to 0, then the Value of every
        /// "RewardBoardMaxPoints" attr is added from each config reached.
        /// </summary>
        public static void RepairRewardBoardMaxPoints(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key)) return;

            ProfitData profitData = self.ProfitData;
            profitData.SetAttr("RewardBoardMaxPoints", 0);

            // Stops at the first config, in enumeration order, whose Id exceeds Charge.Level, and
            // configs after it are not summed. With Charge.Level 3 and configs 1, 2, 3, 4 in that
            // order, configs 1 to 3 contribute and the loop returns at 4.
            foreach (AdventureConfig adventureConfig in AdventureConfigCategory.Instance.Values)
            {
                if (self.Charge.Level < adventureConfig.Id)
                {
                    return;
                }
                List<AttrInfo> attrInfos = adventureConfig.GetAttrs();
                if (attrInfos == null || attrInfos.Count <= 0)
                {
                    continue;
                }
                foreach (AttrInfo attrInfo in attrInfos)
                {
                    if (attrInfo.Attr == "RewardBoardMaxPoints")
                    {
                        profitData.AddAttr(attrInfo.Attr, attrInfo.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Clears Equiper when the owning unit exists but GetEmblemSlot reports the emblem in no
        /// slot (negative). Emblems whose owner unit is gone are left unchanged here.
        /// </summary>
        public static void RepairUnitEmblem(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key)) return;
            foreach (EmblemEns emblemEns in self.Emblems.Values)
            {
                if (emblemEns.Equiper <= 0) continue;
                UnitEns unitEns = self.GetUnit(emblemEns.Equiper);
                if (unitEns == null) continue;
                if (unitEns.GetEmblemSlot(emblemEns.IID) < 0)
                {
                    emblemEns.Equiper = 0;
                }
            }
        }

        /// <summary>
        /// Only slot 0 is checked. Each emblem referenced there gets Equiper set to that unit, and
        /// a reference to an emblem the role lacks is ignored.
        /// </summary>
        public static void RepairUnitEmblem2(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key)) return;
            foreach (UnitEns unitEns in self.UnitContainer.Values)
            {
                if (unitEns.GetEmblem(0) > 0)
                {
                    long emblemIID = unitEns.GetEmblem(0);
                    EmblemEns emblemEns = self.Emblems.Get(emblemIID);
                    if (emblemEns != null)
                    {
                        emblemEns.Equiper = unitEns.IID;
                    }
                }
            }
        }

        /// <summary>
        /// Same as RepairUnitEmblem2, except that a slot 0 reference to a missing emblem is cleared
        /// to 0 instead of being ignored.
        /// </summary>
        public static void RepairUnitEmblem3(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key)) return;
            foreach (UnitEns unitEns in self.UnitContainer.Values)
            {
                if (unitEns.GetEmblem(0) > 0)
                {
                    long emblemIID = unitEns.GetEmblem(0);
                    EmblemEns emblemEns = self.Emblems.Get(emblemIID);
                    if (emblemEns == null)
                    {
                        unitEns.SetEmblem(0, 0);
                        continue;
                    }
                    emblemEns.Equiper = unitEns.IID;
                }
            }
        }

        /// <summary>
        /// Slots 0 and 1 are scanned on every unit. References to missing emblems are cleared along
        /// the way. The rest are grouped by emblem IID with the owning unit, its power and the
        /// slot.
        /// </summary>
        public static void RepairUnitEmblem4(Role self, int fixKey)
        {
            if (!self.SerProfile.TrySetFixed(fixKey)) return;

            // 防止脏数据：徽章被多张卡牌残留引用，只保留战力最高的一张
            Dictionary<long, List<(long unitIID, long power, int slot)>> cache = new Dictionary<long, List<(long, long, int)>>();
            foreach (UnitEns unitEns in self.UnitContainer.Values)
            {
                for (int i = 0, count = 2; i < count; i++)
                {
                    if (unitEns.GetEmblem(i) <= 0)
                    {
                        continue;
                    }
                    long emblemIID = unitEns.GetEmblem(i);
                    EmblemEns emblemEns = self.Emblems.Get(emblemIID);
                    if (emblemEns == null)
                    {
                        unitEns.SetEmblem(i, 0);
                        continue;
                    }
                    if (!cache.ContainsKey(emblemIID))
                    {
                        cache.Add(emblemIID, new List<(long, long, int)>());
                    }
                    cache[emblemIID].Add((unitEns.IID, unitEns.Power, i));
                }
            }

            // No emblem is referenced by any unit, so there is nothing to deduplicate.
            if (cache.Count <= 0)
            {
                return;
            }

            List<long> keys = new List<long>(cache.Keys);
            foreach (long key in keys)
            {
                // Sorting by power descending keeps index 0 and clears the slot on every other
                // unit. For example, an emblem held by a 5000-power unit in slot 0 and an
                // 8000-power unit in slot 1 stays on the 8000 unit, and the other unit's slot 0 is
                // set to 0. List.Sort is not stable, so with equal powers the input order does not
                // decide which unit keeps it. Equiper is not changed here.
                List<(long unitIID, long power, int slot)> dataList = cache[key];
                if (dataList.Count > 1)
                {
                    // 保留战力最高，其余卸掉
                    dataList.Sort((a, b) => b.power.CompareTo(a.power));
                    for (int i = 1; i < dataList.Count; i++)
                    {
                        UnitEns unitEns = self.GetUnit(dataList[i].unitIID);
                        if (unitEns != null)
                        {
                            unitEns.SetEmblem(dataList[i].slot, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The theme id is fixed. The theme handler from ThemeComponent and the role's own
        /// ThemeBoss for that id must both exist. The role's stored BossDamage is then reinserted
        /// into the ranking with the config's RankDate.
        /// </summary>
        public static void RepairThemeBossDamage(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key)) return;
            int themeId = 3049;

            #region 放入排行榜
            Theme_ThemeBoss themeConfig = ETModel.SingleComponent<ThemeComponent>.Instance?.GetHandler<Theme_ThemeBoss>(themeId);
            if (themeConfig == null) return;
            ThemeBoss themeBoss = self.GetTheme<ThemeBoss>(themeId);
            if (themeBoss == null) return;
            ThemeComponent themeComponent = ETModel.SingleComponent<ThemeComponent>.Instance;
            if (themeComponent == null) return;
            ThemeComponentSystem.TryInsertRank(themeComponent, self, themeBoss, themeBoss.BossDamage, themeConfig.RankDate);
            #endregion
        }

        /// <summary>
        /// Complements RepairUnitEmblem by clearing Equiper on emblems whose owner unit no longer
        /// exists.
        /// </summary>
        public static void RepairUnitEmblem5(Role self, int fixKey)
        {
            if (!self.SerProfile.TrySetFixed(fixKey)) return;
            foreach (EmblemEns emblem in self.Emblems.Values)
            {
                if (emblem.Equiper <= 0)
                {
                    continue;
                }
                UnitEns unitEns = self.GetUnit(emblem.Equiper);
                if (unitEns == null)
                {
                    emblem.Equiper = 0;
                }
            }
        }

        /// <summary>
        /// Trims the list stored under key "0" to its first four entries. Six entries give
        /// RemoveRange(4, 2), which keeps indexes 0 to 3.
        /// </summary>
        public static void RepairCollectionSkill(Role self, int fixKey)
        {
            if (!self.SerProfile.TrySetFixed(fixKey)) return;
            if (self.Profile.CollectionSkillsData == null) { return; }
            int themeId = 0;
            List<int> skillSlots = self.Profile.CollectionSkillsData.QueryIntList(themeId.ToString(), false);
            if (skillSlots != null && skillSlots.Count > 4)
            {
                skillSlots.RemoveRange(4, skillSlots.Count - 4);
                self.Profile.CollectionSkillsData.Set(themeId.ToString(), skillSlots);
                // Writes the edited object back through Profile's CollectionSkillsData member
                // after the in-place Set. If that member is a property, this runs its setter.
                self.Profile.CollectionSkillsData = self.Profile.CollectionSkillsData;
            }
        }

        /// <summary>
        /// Returns unless both collection and castle skill data exist. It then applies the same
        /// four-entry trim under key "0" to each, writing each back after Set.
        /// </summary>
        public static void RepairCollectionAndCastleSkill(Role self, int fixKey)
        {
            if (!self.SerProfile.TrySetFixed(fixKey)) return;
            if (self.Profile.CollectionSkillsData == null || self.Profile.SkillSlotsData == null) return;
            int themeId = 0;
            if (self.Profile.CollectionSkillsData != null)
            {
                List<int> skillSlots = self.Profile.CollectionSkillsData.QueryIntList(themeId.ToString(), false);
                if (skillSlots != null && skillSlots.Count > 4)
                {
                    skillSlots.RemoveRange(4, skillSlots.Count - 4);
                    self.Profile.CollectionSkillsData.Set(themeId.ToString(), skillSlots);
                    self.Profile.CollectionSkillsData = self.Profile.CollectionSkillsData;
                }
            }
            if (self.Profile.SkillSlotsData != null)
            {
                List<int> skillSlots = self.Profile.SkillSlotsData.QueryIntList(themeId.ToString(), false);
                if (skillSlots != null && skillSlots.Count > 4)
                {
                    skillSlots.RemoveRange(4, skillSlots.Count - 4);
                    self.Profile.SkillSlotsData.Set(themeId.ToString(), skillSlots);
                    self.Profile.SkillSlotsData = self.Profile.SkillSlotsData;
                }
            }
        }
    }
}
