/*
 * Applies one-time data repairs to a player's Role, each gated by a key passed to
 * SerProfile.TrySetFixed. Execute runs the repairs in a fixed sequence, pairing each with one of
 * the integer constants below, and hands some steps to RepairRenmeDor and RepairDorneTra. Every
 * Repair method starts with the same gate and returns at once when TrySetFixed returns false. Only
 * after that does it check unlocks and nulls before it touches shops, teams, profile data, theme
 * progress or mail. RepairJP and RepairNone call RepairRefreshZoneCupShop, RepairRefreshRaceShop
 * and both RepairThemeDamage methods with their own keys.
 */
using System;
using System.Collections.Generic;
namespace ETHotfix
{
    public static class RepairHive
    {
        /// <summary>
        /// Keys handed to SerProfile.TrySetFixed. Each distinct value is a separate gate, so the
        /// same repair method can be run again under a new constant.
        /// </summary>
        public const int KeyExample = 0;
        public const int ChallengeTeam = 1;
        public const int FixTeamSkill = 2;
        public const int FixResonance = 3;
        public const int ResonanceDust = 4;
        public const int FixGloryJourney = 5;
        public const int FixGloryJourneyShop = 6;
        public const int RewardBoardMaxPoints = 7;
        public const int RefreshZoneCupShop20260211 = 8;
        public const int RefreshGodFallShop20260211 = 9;
        public const int UnitEmblem = 10;
        public const int UnitEmblem2 = 11;
        public const int UnitEmblem3 = 12;
        public const int UnitEmblem4 = 13;
        public const int RefreshRaceShop20260225 = 14;
        public const int RefreshThemeBoss = 15;
        public const int RefreshThemeDamage2 = 16;
        public const int RefreshRaceShop20260610 = 17;
        public const int RefreshTrialTowerLevel = 18;
        public const int RepairCollectionAndCastleSkillKey = 19;
        public const int RepairDrawScoreReward = 20;
        public const int RepairJobTrialBoxKey = 21;
        public const int RefreshRaceShop20260723 = 22;

        /// <summary>
        /// Runs the repairs one after another on the same Role. RepairRefreshRaceShop appears
        /// twice, with keys 17 and 22, so each call passes through its own gate.
        /// </summary>
        public static void Execute(Role self)
        {
            RepairChallengeTeam(self, ChallengeTeam);
            RepairFixTeamSkill(self, FixTeamSkill);
            RepairResonanceDust(self, ResonanceDust);
            RepairGloryJourneyShop(self, FixGloryJourneyShop);
            RepairRewardBoardMaxPoints(self, RewardBoardMaxPoints);
            RepairRefreshZoneCupShop(self, RefreshZoneCupShop20260211);
            RepairRefreshGodFallShop(self, RefreshGodFallShop20260211);
            RepairRenmeDor.RepairUnitEmblem(self, UnitEmblem);
            RepairRenmeDor.RepairUnitEmblem2(self, UnitEmblem2);
            RepairRenmeDor.RepairUnitEmblem3(self, UnitEmblem3);
            RepairRenmeDor.RepairUnitEmblem4(self, UnitEmblem4);
            RepairThemeBossDamage(self, RefreshThemeBoss);
            RepairThemeDamage2(self, RefreshThemeDamage2);
            RepairRefreshRaceShop(self, RefreshRaceShop20260610);
            RepairDorneTra.RepairRefreshTrialTowerLevel(self, RefreshTrialTowerLevel);
            RepairRenmeDor.RepairCollectionAndCastleSkill(self, RepairCollectionAndCastleSkillKey);
            RepairDorneTra.RepairDrawScoreRewardMail(self, RepairDrawScoreReward);
            // The mail title and body are passed in as Korean text. RepairNone passes Chinese text
            // to the same method.
            RepairDorneTra.RepairJobTrialBox(self, RepairJobTrialBoxKey, "소울의 시련 보상 재지급", "기존 소울의 시련의 층별 상자 보상 기록을 기준으로 미수령 보상을 다시 지급해 드립니다.수령하지 못한 보상은 우편으로 일괄 발송되었으니, 확인 후 수령해 주세요!");
            RepairRefreshRaceShop(self, RefreshRaceShop20260723);
        }
        /// <summary>
        /// Template that shows the gate alone: a repair claims its key and stops when TrySetFixed
        /// returns false.
        /// </summary>
        public static void RepairExample(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }
        }
        /// <summary>
        /// Refreshes the goods of shop 9, but only for players with the RaceShop unlock. Players
        /// without the unlock or without that shop are left unchanged, although TrySetFixed has
        /// already been called with the key.
        /// </summary>
        public static void RepairRefreshRaceShop(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }
            if (self.IsUnlock(UnlockType.RaceShop))
            {
                var shop = self.Shops.Get(9);
                if (shop == null)
                {
                    return;
                }
                shop.RefreshShopGood();
            }
        }        
        /// <summary>
        /// Same pattern as RepairRefreshRaceShop, but gated on the ZoneCupShop unlock.
        /// </summary>
        public static void RepairRefreshZoneCupShop(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }
            if (self.IsUnlock(UnlockType.ZoneCupShop))
            {
                var shop = self.Shops.Get(RepairHive.RefreshRaceShop20260610);
                if (shop == null)
                {
                    return;
                }
                shop.RefreshShopGood();
            }
        }
        /// <summary>
        /// Same pattern, gated on the GodFallShop unlock and acting on shop 26.
        /// </summary>
        public static void RepairRefreshGodFallShop(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }
            if (self.IsUnlock(UnlockType.GodFallShop))
            {
                var shop = self.Shops.Get(26);
                if (shop == null)
                {
                    return;
                }
                shop.RefreshShopGood();
            }
        }
        /// <summary>
        /// Flat version of the shop refresh: each failed check returns early instead of nesting.
        /// </summary>
        public static void RepairFixGloryJourney(this Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }
            if (!self.IsUnlock(UnlockType.GloryJourney))
            {
                return;
            }
            var shop = self.Shops.Get(RepairCollectionAndCastleSkillKey);
            if (shop == null)
            {
                return;
            }
            shop.RefreshShopGood();
        }
        /// <summary>
        /// Resets resonance for players who already have it. The three resonance unlocks are
        /// switched off and ResonanceInfo is cleared before DoUnlock(Resonance) runs, so the unlock
        /// starts from empty resonance data.
        /// </summary>
        public static void RepairFixResonance(this Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }
            if (!self.IsUnlock(UnlockType.Resonance))
            {
                return;
            }
            self.SetUnlock(UnlockType.Resonance, false);
            self.SetUnlock(UnlockType.ResonanceStage, false);
            self.SetUnlock(UnlockType.ResonanceGrade, false);
            self.ResonanceInfo.Clear();
            self.DoUnlock(UnlockType.Resonance);

        }
        /// <summary>
        /// Acts only when the BVE team exists and slot 201 holds a unit. It then empties slots 101
        /// through 106.
        /// </summary>
        public static void RepairChallengeTeam(this Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }
            var team = self.GetTeam(TeamType.BVE);
            if (team == null)
            {
                return;
            }
            int slotKey = 201;
            var unit = team.GetUnit(slotKey);
            if (unit == null)
            {
                return;
            }
            var slots = team.Slots;
            bool repaired = false;
            for (int i = 101; i <= 106; i++)
            {
                // The unit variable is reused for each slot. Each occupied slot is removed from
                // IID2Slot, ID2Unit and the slot data, and its unit is passed to DownCacheUnit
                // with the team number.
                unit = team.GetUnit(i);
                if (unit != null)
                {
                    team.IID2Slot.Remove(unit.IID);
                    team.ID2Unit.Remove(unit.UnitId);
                    slots.Remove(UnitSlotConfig.KEY(i));
                    self.CacheUnits.DownCacheUnit(unit, team.No, true);
                    repaired = true;
                }
            }
            // Slots are written back and refreshed once, and only if at least one slot was
            // cleared.
            if (repaired)
            {
                team.Slots = slots;
                team.RefreshSlots(false, false);
            }
        }
        /// <summary>
        /// Replaces both DData containers with new ones that hold the current SkillSlots and
        /// CollectionSkills under the key "0"; any entries they held before are dropped.
        /// </summary>
        public static void RepairFixTeamSkill(this Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }
            self.Profile.SkillSlotsData = new DData();
            self.Profile.SkillSlotsData.Set(0.ToString(), self.Profile.SkillSlots);
            self.Profile.CollectionSkillsData = new DData();
            self.Profile.CollectionSkillsData.Set(0.ToString(), self.Profile.CollectionSkills);
        }
        /// <summary>
        /// Grants the resonance dust the player would have earned on main-stage levels already
        /// cleared. RecordType.Repair stores the Id of the last config already paid, so configs up
        /// to that Id are skipped.
        /// </summary>
        public static void RepairResonanceDust(this Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }
            var total = LevelHelper.Instance.GetTotalLevelCount(self.Profile.BattleChapter, self.Profile.BattleLevel, true);
            var record = self.GetRecord(RecordType.Repair);
            var itemDataSum = 0;
            // Worked example, with configs visited in the category's order: record 2, total 50,
            // and configs 1 to 5 needing 10, 20, 30, 40 and 60. Configs 1 and 2 are skipped,
            // configs 3 and 4 are paid and the record becomes 4, and the loop breaks at config 5.
            foreach (var config in ResonanceDustConfigCategory.Instance.Values)
            {

                if (record >= config.Id)
                {
                    continue;
                }
                if (config.LevelNeed <= total)
                {
                    itemDataSum += config.ItemNum;
                    self.SetRecord(RecordType.Repair, config.Id);
                }
                // The loop stops at the first config the player has not reached, so later configs
                // are never looked at in this pass.
                if (config.LevelNeed > total)
                {
                    break;
                }
            }
            // A mail is sent only when something was earned. It carries the summed amount as one
            // attachment entry and is marked as a manual grant.
            if (itemDataSum > 0)
            {
                MailComponentSystem.Post(Mail.Personal.Create("공명결정 보상",
                                    "새롭게 추가된 공명 시스템에 필요한 '공명 결정' 이 메인 스테이지 에서 드롭 되도록 설정 되었습니다. \n지휘관님께서 이미 클리어하신 메인 스테이지 구간에 대하여 해당 진행도에 맞춰 드롭 보상을 보정 지급해드렸습니다.\n우편함에서 확인 부탁드립니다!")
                                    .SetAttach(BonusInfo.Export(new int[] { 1013, itemDataSum }), "GM")
                                    .SetType(MailType.ManualGrant), self.Guid);

            }
        }
        /// <summary>
        /// Refreshes the glory journey shop but keeps purchase progress. For each of the first six
        /// goods it replays purchases up to half the limit; for the rest it replays up to the full
        /// limit.
        /// </summary>
        public static void RepairGloryJourneyShop(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }
            if (self.IsUnlock(UnlockType.GloryJourney))
            {
                var shop = self.Shops.Get(RepairCollectionAndCastleSkillKey);
                if (shop != null)
                {
                    var shopCfgValues = shop.GetGoodsCategory().Values;
                    var HalfGoods = new Dictionary<int, int>();
                    var index = 0;
                    foreach (var shopCfg in shopCfgValues)
                    {
                        if (index < 6)
                        {
                            // Integer division: with Limit 10 and 3 already bought the amount is
                            // 10/2 - 3 = 2, and with Limit 7 half of the limit is 3.
                            HalfGoods.Add(shopCfg.Id, shopCfg.Limit / 2 - shop.GetItemCount(shopCfg.Id));
                        }
                        if (index >= 6)
                        {
                            HalfGoods.Add(shopCfg.Id, shopCfg.Limit - shop.GetItemCount(shopCfg.Id));
                        }
                        index++;
                    }
                    // Counts are read before RefreshShopGood, so the purchases replayed afterwards
                    // use the pre-refresh counts.
                    shop.RefreshShopGood();
                    foreach (var item in HalfGoods)
                    {
                        shop.CostBuyItem(item.Key, item.Value);
                    }

                }
            }
        }
        /// <summary>
        /// Recomputes RewardBoardMaxPoints from zero. It sums every RewardBoardMaxPoints attribute
        /// of the adventure configs whose Id does not exceed the player's charge level.
        /// </summary>
        public static void RepairRewardBoardMaxPoints(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }
            self.ProfitData.SetAttr("RewardBoardMaxPoints", 0);
            var profitData = self.ProfitData;
            foreach (var config in AdventureConfigCategory.Instance.Values)
            {
                // The break assumes the configs come in ascending Id order. For example, with
                // charge level 3 and configs 1 to 5 each giving 10 points, the total is 30.
                if (self.Charge.Level < config.Id)
                {
                    break;
                }
                var attrs = config.GetAttrs();
                if (attrs == null || attrs.Count == 0)
                {
                    continue;
                }
                foreach (var attr in attrs)
                {
                    if (attr.Attr != "RewardBoardMaxPoints")
                    {
                        continue;
                    }
                    profitData.AddAttr(attr.Attr, attr.Value);
                }
            }
        }
        /// <summary>
        /// Caps the stored boss damage of theme 3049 at 8,500,000,000. A value of 9,000,000,000
        /// becomes 8,500,000,000, and lower values are left as they are.
        /// </summary>
        public static void RepairThemeBossDamage(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }
            const int themeId = 3049;
            var theme = self.GetTheme<ThemeBoss>(themeId);
            if (theme == null || theme.BossDamage <= 8500000000L)
            {
                return;
            }
            theme.BossDamage = 8500000000L;
        }
        /// <summary>
        /// Re-submits the player's ProgLong2 for theme 1135 to the theme ranking under the
        /// handler's RankDate. It does nothing if the handler or the player's theme is absent.
        /// </summary>
        public static void RepairThemeDamage(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }
            int repairThemeId = 1135;
            var handler = ThemeComponent.Instance?.GetHandler<Theme_Kuroshio>(repairThemeId);
            if (handler == null)
            {
                return;
            }
            var theme = self.GetTheme<ThemeKuroshio>(repairThemeId);
            if (theme == null)
            {
                return;
            }
            var com = ThemeComponent.Instance;
            if (com == null)
            {
                return;
            }
            // TryInsertRank receives the Role, its theme record, the progress value and the rank
            // date; whether an entry is inserted is decided inside ThemeComponent.
            com.TryInsertRank(self, theme, theme.ProgLong2, handler.RankDate);
        }
        /// <summary>
        /// Same rank re-submission as RepairThemeDamage, for theme 1124.
        /// </summary>
        public static void RepairThemeDamage2(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }
            int repairThemeId = 1124;
            var handler = ThemeComponent.Instance?.GetHandler<Theme_Kuroshio>(repairThemeId);
            if (handler == null)
            {
                return;
            }
            var theme = self.GetTheme<ThemeKuroshio>(repairThemeId);
            if (theme == null)
            {
                return;
            }
            var com = ThemeComponent.Instance;
            if (com == null)
            {
                return;
            }
            com.TryInsertRank(self, theme, theme.ProgLong2, handler.RankDate);
        }
    }
}
