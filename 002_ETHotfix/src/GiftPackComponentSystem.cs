/*
 * Decides when to offer a role a gift pack, and handles paying for and customizing packs the role
 * holds. Each TryPushX method turns a game event into a progress value. Most of them check that
 * the pack type's config exists and is enabled, and check a role record or flag so the same stage
 * is not offered twice. They then call the private TryPush. TryPush checks unlock, account age,
 * cooldown and the slot limit, works out or validates a stage, and replaces any pack of the same
 * type. Charge delivers a bought pack's bonuses, and the custom command runs both CheckSetCustom
 * overloads before it writes any slot.
 */
using ETModel;
using MongoDB.Bson;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public static class GiftPackComponentSystem
    {
        public static void TryPushFirstBattleFail(this GiftPackComponent self, Role role)
        {
            // The flag is set only when TryPush returns a pack, so a failed attempt (locked, full,
            // no stage) leaves it false and a later failure can try again.
            if (role.SerProfile.GiftFirstFail) return;

            // Stage 1 is passed directly with comparer 0, so the progress check is skipped. Stage
            // 1 stands unless its condition args form a two-value range that excludes progress2 0.
            if (self.TryPush(role, 1, 0, 1) != null)
                role.SerProfile.GiftFirstFail = true;
        }

        public static void TryPushHeroGain(this GiftPackComponent self, Role role, int classId)
        {
            var config = UnitConfigCategory.Instance.Get(classId);
            // Stage 0 with comparer 1 makes TryPush look up the stage keyed exactly by the hero
            // class id, so a class id with no positive stage yields no pack.
            self.TryPush(role, 6, classId, 0, 1);
        }

        public static void TryPushHeroQuality(this GiftPackComponent self, Role role, UnitEns unit)
        {
            var setting = GiftPacksConfigCategory.Instance.Get(5);
            if (setting == null || setting.Disable) return;

            var config = unit.Config();
            // The same three-argument lookup TryPush would do is run here first, so the target
            // stage is known for the per-hero check below.
            var target = setting.GetCategory().GetStage(unit.Quality, role.Level, 3);
            // Pushes are remembered per unit config id and stage, so each hero config is offered
            // each quality stage at most once.
            if (target <= 0 || role.SerProfile.IsHeloQualityGiftPush(config.Id, target)) return;

            // Passing the precomputed target makes TryPush validate it rather than derive it:
            // comparer 0 skips the quality check, and comparer2 3 requires role.Level to be at
            // least a single condition arg or inside a two-arg range.
            var giftpack = self.TryPush(role, 5, unit.Quality, target, 0, role.Level, 3);
            if (giftpack != null)
            {
                // Charge reads this payload and swaps it in as the ClassId of the first bonus when
                // that bonus is a role item.
                giftpack.Payload = unit.UnitId;
                // Recorded only after a pack was actually created.
                role.SerProfile.SetHeroQualityGiftPush(config.Id, target, true);
            }
        }

        public static void TryPushHeroLevelOnce(this GiftPackComponent self, Role role, UnitEns unit, int before, int level)
        {
            var setting = GiftPacksConfigCategory.Instance.Get(4);
            if (setting == null || setting.Disable) return;

            var config = unit.Config();
            // Push 0 or below means no level packs for this hero. Push 1 selects type 15 and any
            // other positive value selects type 17.
            if (config.Push <= 0) return;

            bool isRedFirst = false;
            var container = role.UnitContainer;
            var units = container.GetUnitList(unit.UnitId);
            // If any other unit in the list from GetUnitList is Red or Red1, the general type 4
            // pack is used with no payload. A null unit counts as quality 0.
            foreach (var id in units)
            {
                var other = container.GetUnit(id);
                if (other == unit) continue;

                var quality = other?.Quality ?? 0;
                if (quality == (int)Quality.Red || quality == (int)(Quality.Red1))
                {
                    isRedFirst = true;
                    break;
                }
            }

            if (isRedFirst)
            {
                var category = setting.GetCategory();
                // Every level crossed is tried, from before+1 to level: before 5, level 8 tries 6,
                // 7 and 8. TryPush removes the existing pack of the same type first, so only the
                // last successful level remains.
                for (int i = before + 1; i <= level; i++)
                {
                    if (category.GetStage(i) <= 0) continue;
                    self.TryPush(role, 4, i);
                }
                return;
            }

            var type = config.Push == 1 ? 15 : 17;

            {
                // Level filtering still uses type 4's category, even though the pack is created as
                // type 15 or 17.
                var category = setting.GetCategory();
                for (int i = before + 1; i <= level; i++)
                {
                    if (category.GetStage(i) <= 0) continue;
                    var giftpack = self.TryPush(role, type, i);
                    if (giftpack != null) giftpack.Payload = unit.UnitId;
                }
            }
        }

        public static void TryPushPart(this GiftPackComponent self, Role role, int times)
        {
            // Example: bonus 10 and times 3 tries progress 10, 9, then 8. If times is 0 or less,
            // nothing is tried.
            var bonus = role.GetRecord(1071);
            // 从最近一次开始消耗直到成功触发，触发时需要带上当前的bonus进行计算
            while (times > 0)
            {
                var giftpack = self.TryPush(role, 16, bonus);
                if (giftpack != null) break;

                times--;
                bonus--;
            }
        }

        public static void TryPushPartQuality(this GiftPackComponent self, Role role, int quality)
        {
            // Comparer 1 through the short overload, so the quality must match a configured stage
            // exactly.
            self.TryPush(role, 18, quality);
        }

        public static void TryPushHoly(this GiftPackComponent self, Role role, HolyItemEns item)
        {
            // The holy item level is used as an exact stage key in type 7.
            self.TryPush(role, 7, item.Level, 0, 1);
        }

        public static void TryPushArtifact(this GiftPackComponent self, Role role, CollectionEns artifact)
        {
            // Only artifacts of Orange quality or higher qualify, and their star count is used as
            // an exact stage key.
            if (artifact.GetQuality().IsQualityGreaterOrEqual(Quality.Orange))
                self.TryPush(role, 8, artifact.Star, 0, 1);
        }

        public static void TryPushThrone(this GiftPackComponent self, Role role, ThroneEns throne)
        {
            if (throne.GetQuality().IsQualityGreaterOrEqual(Quality.Orange))
                self.TryPush(role, 14, throne.Level, 0, 1);
        }

        public static void TryPushShape(this GiftPackComponent self, Role role, ShapeEns shape)
        {
            // Progress 0 is used as the exact stage key, so every call looks up the same stage.
            self.TryPush(role, 9, 0, 0, 1);
        }

        /// <summary>
        /// The month-day value is used as an exact stage key, so only dates configured in type 12
        /// produce a pack.
        /// </summary>
        public static void TryPushDate(this GiftPackComponent self, Role role)
        {
            // 圣诞推送：月与日
            self.TryPush(role, 12, DateMgr.Game.GetMonthDay(), 0, 1);
        }

        public static void TryPushDateLevel(this GiftPackComponent self, Role role)
        {
            // 圣诞推送：月与日 + 等级
            // 先排除7天内注册的
            if (DateMgr.Game.GetDayStartTime() - role.CreateDayStartTime < 7 * ETModel.DateMgr.DayS) return;
            // Because progress2 carries the level, TryPush takes the three-argument
            // GetStage(monthDay, level, 0) path. A level of 0 would fall back to the exact
            // month-day lookup.
            self.TryPush(role, 21, DateMgr.Game.GetMonthDay(), 0, 1, role.Level, 0);
        }

        public static void TryPushActiveDate(this GiftPackComponent self, Role role, Theme theme, int themeId, long startTime, long endTime, int duration)
        {
            // For 8- and 15-day activities, the end used for expiry is pulled back by one day.
            if (duration == 8 || duration == 15) endTime -= 1 * ETModel.DateMgr.DayS;
            // The day index is 1-based: if the activity starts today, day is 1, and if it started
            // two day-lengths ago, day is 2*DayS/DayS+1 = 3.
            var day = (int)((DateMgr.Game.GetDayStartTime() - startTime) / DateMgr.DayS + 1);

            // 礼包的有效时间由12小时定为每个活动的持续时间。
            var festival = theme.GetConfig().ThemeId == 44 || theme.GetConfig().ThemeId == 103;
            // Themes 44 and 103 use pack type 22, and all others use type 20.
            int giftpackId = festival ? 22 : 20;
            var setting = GiftPacksConfigCategory.Instance.Get(giftpackId);
            if (setting == null || setting.Disable) return;

            var category = setting.GetCategory();
            // The target is computed here so the per-theme flag can be checked before pushing.
            // Zero means no stage for this theme and day.
            var target = category.GetStage(themeId, day, 3);
            if (target == 0) return;

            // PackFlag is keyed by theme and stage, so each stage is pushed once per theme.
            if (ThemeMain.PackFlag.Check(theme, target)) return;

            // This becomes the pack's start time. If the activity ends 2 hours from now and
            // ExpireTime is 12 hours, the start moves to now minus 10 hours, so the pack expires
            // at endTime.
            long finalTime = DateMgr.Game.Now;
            // 以活动的结束为准
            if (finalTime + setting.ExpireTime > endTime) finalTime = endTime - setting.ExpireTime;

            // Comparer 1 requires themeId to equal the stage condition, and comparer2 3 requires
            // day to be at least a single arg or inside a two-arg range.
            var pack = self.TryPush(role, giftpackId, themeId, target, 1, day, 3, finalTime);
            if (pack != null)
                ThemeMain.PackFlag.Set(theme, target, true);
        }

        public static void TryPushHeroAwaken(this GiftPackComponent self, Role role, UnitEns unit)
        {
            var setting = GiftPacksConfigCategory.Instance.Get(19);
            if (setting == null || setting.Disable) return;

            var target = setting.GetCategory().GetStage(unit.Awaken);
            // Record 1541 per unit holds the awaken level last pushed, so each awaken level is
            // offered once per unit.
            var value = role.GetRecord(1541, unit.UnitId);
            if (target <= 0 || value >= unit.Awaken) return;

            // The short overload recomputes the same stage from the awaken level with comparer 1.
            var giftpack = self.TryPush(role, 19, unit.Awaken);
            if (giftpack != null)
            {
                giftpack.Payload = unit.UnitId;
                role.SetRecord(1541, unit.UnitId, unit.Awaken);
            }
        }

        public static void TryPushZodiac(this GiftPackComponent self, Role role)
        {
            int value = 0;
            value += ZodiacConfigCategory.Instance.GetJobLevel(role.Player, UnitJob.Mage);
            value += ZodiacConfigCategory.Instance.GetJobLevel(role.Player, UnitJob.Archer);
            value += ZodiacConfigCategory.Instance.GetJobLevel(role.Player, UnitJob.Guardian);
            value += ZodiacConfigCategory.Instance.GetJobLevel(role.Player, UnitJob.Summoner);
            value += ZodiacConfigCategory.Instance.GetJobLevel(role.Player, UnitJob.Vanguard);
            // Record 1079 keeps the highest job-level sum seen and is updated before any config
            // check, so progress is stored even when the type is disabled or the push fails.
            var record = role.GetRecord(1079);
            if (value <= record) return;
            role.SetRecord(1079, value);

            var setting = GiftPacksConfigCategory.Instance.Get(10);
            if (setting == null || setting.Disable) return;
            var category = setting.GetCategory();
            // Floor(value) is compared with both the new sum and the old record. With a floor of
            // 30, a record of 25 and a sum of 32, the pack is pushed; with a record of 30, the
            // push is skipped.
            var floor = category.Floor(value);
            if (floor > value) // 已经超过最大了
                return;
            if (record >= floor) // 已经有最大了, 都大了
                return;

            int target = category.GetStage(floor);
            // Comparer 3 requires the current sum to be at least the stage condition.
            self.TryPush(role, 10, value, target, 3);
        }

        public static void TryPushGloryJourney(this GiftPackComponent self, Role role)
        {
            int value = 0;
            value += role.GloryJourneyInfo.GetRecord(20001);
            value += role.GloryJourneyInfo.GetRecord(20002);
            value += role.GloryJourneyInfo.GetRecord(20003);
            value += role.GloryJourneyInfo.GetRecord(20004);
            // Same pattern as the zodiac push, over four glory journey records, with record 1080
            // as the high-water mark.
            var record = role.GetRecord(1080);
            if (value <= record) return;
            role.SetRecord(1080, value);

            var setting = GiftPacksConfigCategory.Instance.Get(23);
            if (setting == null || setting.Disable) return;
            var category = setting.GetCategory();

            var floor = category.Floor(value);
            if (floor > value) // 已经超过最大了
                return;
            if (record >= floor) // 已经有最大了, 都大了
                return;

            int target = category.GetStage(floor);
            self.TryPush(role, 23, value, target, 3);
        }

        public static void TryPushDrone(this GiftPackComponent self, Role role)
        {
            var value = SingleComponent<DroneHelper>.Instance.GetDroneTotalScore(role);
            // Record 1084 holds the tier last pushed, not the raw score. It is written only on
            // success, so a failed push can be retried on the next score change.
            var last = role.GetRecord(1084);
            if (value <= last) return;

            var setting = GiftPacksConfigCategory.Instance.Get(24);
            if (setting == null || setting.Disable) return;

            var category = setting.GetCategory();
            var tier = category.Floor(value);
            if (tier > value) // 已经超过最大了
                return;
            if (last >= tier) // 已经有最大了, 都大了
                return;

            var target = category.GetStage(tier);

            var pack = self.TryPush(role, 24, value, target, 3);
            if (pack != null)
            {
                // Storing the tier means a later score inside the same tier fails the last >= tier
                // check.
                role.SetRecord(1084, tier);
            }
        }

        public static void TryPushHeroSpirit(this GiftPackComponent self, Role role, int prog)
        {
            // Same as the drone push: record 1087 stores the last pushed tier, and only on
            // success.
            var last = role.GetRecord(1087);
            if (prog <= last) return;

            var setting = GiftPacksConfigCategory.Instance.Get(25);
            if (setting == null || setting.Disable) return;

            var category = setting.GetCategory();
            var tier = category.Floor(prog);
            if (tier > prog) // 已经超过最大了
                return;
            if (last >= tier) // 已经有最大了, 都大了
                return;

            var target = category.GetStage(tier);

            var pack = self.TryPush(role, 25, prog, target, 3);
            if (pack != null)
            {
                role.SetRecord(1087, tier);
            }
        }

        /// <summary>
        /// Stage 0 with comparer 1 gives an exact stage lookup keyed by progress.
        /// </summary>
        public static GiftPack TryPush(this GiftPackComponent self, Role role, int type, int progress)
        {
            return self.TryPush(role, type, progress, 0, 1);
        }

        /// <summary>
        /// Resolves the player's role by guid through PlayerComponent and forwards all arguments
        /// unchanged.
        /// </summary>
        public static GiftPack TryPush(this GiftPackComponent self, string guid, int type, int progress, int stage, int comparer = 0, int progress2 = 0, int comparer2 = 0, long startTime = 0)
        {
            var player = SingleComponent<PlayerComponent>.Instance.Get(guid);
            var role = player.Role;

            return self.TryPush(role, type, progress, stage, comparer, progress2, comparer2, startTime);
        }

        /// <summary>
        /// Shared gate for every push. It returns the new pack, or null when any check fails or no
        /// stage applies.
        /// </summary>
        private static GiftPack TryPush(this GiftPackComponent self, Role role, int type, int progress, int stage, int comparer = 0, int progress2 = 0, int comparer2 = 0, long startTime = 0)
        {
            // Gift packs require unlock 47.
            if (!role.IsUnlock(47))
                return null;

            var config = GiftPacksConfigCategory.Instance.Get(type);
            if (config == null)
            {
                Log.Error($"策划把 type {type} progress {progress} stage {stage} 配置错了");
                return null;
            }
            if (config.Disable)
                return null;

            // CreateDay is added to the role's creation day start, so a pack with CreateDay > 0
            // appears only once that much time has passed since creation.
            if (config.CreateDay > 0 && role.CreateDayStartTime + config.CreateDay > DateMgr.Game.GetDayStartTime())
                return null;

            // For Span types, an existing pack of this type that is still cooling down blocks a
            // new one.
            if (config.Span)
            {
                var exist = role.GiftPacks.Get(type);
                if (exist != null && exist.IsInCooling()) return null;
            }

            // The level config is chosen by the role's gift score. Its Limit caps how many limited
            // packs the role may hold, and its Id picks the pack variant below.
            var user = GiftPacksLevelConfigCategory.Instance.GetConfig(role.Charge.GiftScore);
            // 团购和周月卡专属活动永不限制
            if (type != 11 && !config.NoAmountLimit && role.GiftPacks.GetLimitAmount() >= user.Limit)
            {
                // 满了还能同类替换的还是能触发一下，否则进去后虽然没更改但会经历出队入队流程
                var exist = role.GiftPacks.Get(type);
                // When full, a push is allowed only if a valid pack of this type exists, because
                // it is replaced and the count does not grow.
                if (exist == null || !exist.IsValid()) return null;
            }

            var category = config.GetCategory();
            if (category == null) return null;
            // With no explicit stage, the stage is derived. If progress2 is 0 and comparer is 1,
            // progress is an exact key; other comparers use the ceiling match below; a nonzero
            // progress2 uses the three-argument lookup.
            if (stage <= 0)
            {
                if (progress2 == 0)
                {
                    if (comparer == 1)
                    {
                        // 特定档位, 进度达到tier
                        stage = category.GetStage(progress);
                    }
                    else
                    {
                        // Progress must land exactly on a tier value: with a tier at 20, progress
                        // 20 yields that stage, while progress 15 gives a ceiling other than 15
                        // and no stage.
                        var ceiling = category.Ceiling(progress);
                        if (ceiling == progress) // 刚好达到档位检测到条件, 如果进度有问题, 有玩家检测不到
                            stage = category.GetStage(ceiling);
                    }
                }
                else
                {
                    stage = category.GetStage(progress, progress2, comparer2);
                }
            }
            else
            {
                // An explicit stage is validated against its condition. Comparer 1 needs equality,
                // 2 needs progress above cond, 3 needs progress at or above cond, and 0 or any
                // other value skips the check.
                var cond = category.GetCond(stage);
                var args = category.GetCondArgs(stage);
                switch (comparer)
                {
                    case 1:
                        if (progress != cond) stage = 0;
                        break;
                    case 2:
                        if (progress <= cond) stage = 0;
                        break;
                    case 3:
                        if (progress < cond) stage = 0;
                        break;
                }

                if (stage != 0)
                {
                    // One arg applies the same comparer rules to progress2. Two args form an
                    // inclusive range that ignores comparer2.
                    if (args != null && args.Length == 1)
                    {
                        switch (comparer2)
                        {
                            case 1:
                                if (progress2 != args[0]) stage = 0;
                                break;
                            case 2:
                                if (progress2 <= args[0]) stage = 0;
                                break;
                            case 3:
                                if (progress2 < args[0]) stage = 0;
                                break;
                        }
                    }
                    else if (args != null && args.Length == 2)
                    {
                        if (progress2 < args[0] || progress2 > args[1])
                            stage = 0;
                    }
                }
            }

            if (stage > 0)
            {
                // The concrete pack depends on both the stage and the role's gift level. A missing
                // entry is logged and produces no pack.
                var pack = category.GetConfig(stage, user.Id);
                if (pack != null)
                {
                    // Keeps at most one pack per type by removing the old one before adding the
                    // new one.
                    var given = role.GiftPacks.Get(type);
                    if (given != null) role.GiftPacks.Remove(given.Index);

                    return role.GiftPacks.Add(type, pack, startTime);
                }
                else
                {
                    Log.Error($"Bad {nameof(GiftPackConfig)} type {type} of {stage}/{user.Id}/{progress}");
                }
            }

            return null;
        }

        /// <summary>
        /// Localization keys for the mail title and overflow text used when bonuses go directly to
        /// the role.
        /// </summary>
        private static string Mail_GiftPackTitle = "Mail_GiftPackTitle";
        private static string Mail_GiftPackOverflow = "Mail_GiftPackOverflow";

        public static void Charge(this GiftPackComponent self, Role role, int type, ChargeConfig product, in PayReceipt receipt, string logFrom)
        {
            // Delivery mode skips the expiry and custom-fill checks. Any error (missing, wrong
            // gift id, already bought) sends the payment to ProcessRebuy instead of delivering the
            // pack.
            if (self.CheckBuy(role, type, receipt.GiftId, true) != null)
            {
                string receiptType = GiftPacksConfigCategory.Instance.GetName(type);
                SingleComponent<ChargeComponent>.Instance.ProcessRebuy(role, product, in receipt, receiptType, logFrom);
                return;
            }

            var giftpack = role.GiftPacks.Get(type);
            giftpack.BuyTime = DateMgr.Game.Now;

            var config = giftpack.GetConfig();
            List<BonusInfo> packs;
            // Bonuses are built in order: an optional role bonus from Payload, then filled custom
            // slots 1..CustomNum, then config bonuses from index packs.Count onward. With 4 config
            // bonuses, a payload and 2 filled slots, packs gets 3 entries plus bonuses[3].
            if (config.HasCustom || giftpack.Payload > 0)
            {
                var bonuses = config.GetBonusInfos();
                packs = new List<BonusInfo>(bonuses.Count);
                {
                    var paytype = giftpack.Payload;
                    if (paytype > 0 && ItemConfigCategory.Instance.GetItemType(bonuses[0].ClassId) == ItemType.TYPE_ROLE)
                    {
                        var bonus = bonuses[0].Clone();
                        bonus.ClassId = paytype;
                        packs.Add(bonus);
                    }
                }
                var num = config.CustomNum;
                for (int i = 1; i <= num; i++)
                {
                    var item = giftpack.GetCustomBonus(i);
                    if (item != null)
                    {
                        packs.Add(item);
                    }
                }
                for (int i = packs.Count; i < bonuses.Count; i++)
                {
                    packs.Add(bonuses[i]);
                }
            }
            else
            {
                packs = config.GetBonusInfos();
            }
            // Mail shipping goes through ChargeComponent with the receipt. Otherwise the role
            // receives the bonuses directly with the localized title and overflow text.
            if (receipt.ShipViaMail)
            {
                var receiptType = GiftPacksConfigCategory.Instance.GetName(type);

                SingleComponent<ChargeComponent>.Instance.SendBonus(role, product, in receipt, packs, receiptType, logFrom);
            }
            else
            {
                role.SendBonus(packs, Mail.Localize(Mail_GiftPackTitle), Mail.Localize(Mail_GiftPackOverflow)
                    , null, logFrom);
            }
        }

        public static async ETTask<DData> CMD_GIFTPACK_CUSTOM(this GiftPackComponent self, Role role, DData args)
        {
            var type = args.QueryInt("type", 0);
            var id = args.QueryInt("id", 0);

            // The list is flat pairs of slot index and pool id, such as [1, 301, 2, 305].
            var list = args.QueryIntList("list", false);
            var giftpack = role.GiftPacks.Get(type);
            var error = self.CheckSetCustom(giftpack, id);
            if (error != null) return ResponseUtil.CommonError(error);

            // Every pair is validated before any is written, so one bad pair rejects the whole
            // request without partial changes.
            error = self.CheckSetCustom(giftpack, list, role.Player);
            if (error != null) return ResponseUtil.CommonError(error);

            for (int i = 0; i < list.Count; i += 2)
            {
                giftpack.SetCustom(list[i], list[i + 1]);
            }

            return await ResponseUtil.SuccessTask();
        }

        public static async ETTask<DData> CMD_GIFTPACK_PUSH(this GiftPackComponent self, Role role, DData args)
        {
            return ResponseUtil.CommonError("");
        }

        /// <summary>
        /// Returns an error key, string.Empty when the product does not match, or null when the
        /// pack can be bought. Delivery mode skips the expiry and fill checks, so a pack paid for
        /// before it expired still ships.
        /// </summary>
        public static string CheckBuy(this GiftPackComponent self, Role role, int type, int giftId, bool delivery = false, string product = null)
        {
            var giftpack = role.GiftPacks.Get(type);
            if (giftpack == null) return "GiftPack_Expired";

            var config = giftpack.GetConfig();
            if (config.GiftId != giftId) return "GiftPack_InValid";

            if (giftpack.IsPurchased())
                return "GiftPack_Sellout";

            if (product != null && config.Product != product)
                return string.Empty; // 无需报错

            if (!delivery)
            {
                if (giftpack.IsExpired()) return "GiftPack_Expired";

                if (!giftpack.CheckFillCustom()) return "GiftPack_LackCustom";
            }
            return null;
        }

        public static string CheckSetCustom(this GiftPackComponent self, GiftPack giftpack, int giftId)
        {
            // A pack that is missing or expired cannot be customized.
            if (giftpack == null || giftpack.IsExpired()) return "GiftPack_Expired";

            var config = giftpack.GetConfig();
            if (config.GiftId != giftId) return "GiftPack_InValid";

            if (giftpack.IsPurchased())
                return "GiftPack_Sellout";

            // Only packs whose config has custom slots accept choices.
            if (!config.HasCustom) return "GiftPack_NotCustom";
            return null;
        }

        public static string CheckSetCustom(this GiftPackComponent self, GiftPack giftpack, IList<int> list, Player player)
        {
            if (list == null || list.Count == 0) return "Data_Error";

            var config = giftpack.GetConfig();
            var num = config.CustomNum;
            for (int i = 0; i < list.Count; i += 2)
            {
                var tarIdx = list[i];
                var poolId = list[i + 1];
                // Slots are 1-based, so a CustomNum of 3 accepts indexes 1 to 3. The index minus
                // one selects the required pool type from config.Custom.
                if (tarIdx <= 0 || tarIdx > num) // idx最大也不动态调节
                    return "Data_Error";

                var pool = GiftPacksPoolConfigCategory.Instance.Get(poolId);
                // The pool must exist, match the slot's type, and meet the player's level limit
                // and any unlock requirement.
                if (pool == null || pool.Type != config.Custom[tarIdx - 1]
                    || player.Level < pool.LevelLimit || (pool.UnlockKind != 0 && !player.IsUnlock(pool.UnlockKind)))
                    return "Data_Error";
            }

            return null;
        }

    }
}
