/*
 * Serves a player's hero-spirit card requests: activating and starring cards, wish flags, skill
 * awakening, single, chapter and plan resets, box draws with accumulation rewards, and plan
 * switching and editing. Each card has one entity per plan, found through
 * HeroSpiritEns.GetEnsId(plan, configId), and each plan keeps a ledger of the items spent on it.
 * UseItem and ReturnItems move bag items only for the current plan; for any other plan they change
 * just that ledger. CMD_HEROSPIRIT_PLAN_SWITCH later settles the old and new plan ledgers against
 * the bag, and when the bag falls short it falls back to a full reset followed by QuickUpdate.
 * Bind adds or removes an entity's attributes and achievement in per-plan totals, which chapter
 * caps, unlock thresholds and cascading chapter resets then read. Handlers that change the current
 * plan end by refreshing cultivation data, sending a client message and, when the plan total beats
 * the recorded best, updating the rank and the gift push.
 */
namespace ETHotfix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using ETModel;

    public static class HeroSpiritContainerExtension
    {
        /// <summary>
        /// 返回升星及开启消耗的道具
        /// <param name="star">卡片星级：未开启为-1，开启为0</param>
        /// </summary>
        public static Dictionary<int, int> ReturnItems(Player player, HeroSpiritConfig config, int star, int plan)
        {
            // Refunds what a card at the given star cost and returns the per-item totals. Items go
            // back to the bag only when plan is the current one, but the plan ledger is always
            // reduced, mirroring how UseItem charged them.
            Dictionary<int, int> items = new Dictionary<int, int>();
            int[] needs = config.Needs;
            bool curPlan = plan == player.HeroSpiritInfo.Plan;
            // Skill cards were paid in item 1295, one Needs entry per awakened star, so the refund
            // sums the first star entries of the chapter's skill table. A star of 0 or -1 refunds
            // nothing. Example: Needs [10, 20, 30] at star 2 gives 10 + 20 = 30.
            if (config.IsSkill())
            {
                int fullCount = 0;
                HeroSpiritSkillConfig skillConfig = HeroSpiritSkillConfigCategory.Instance.Get(config.Chapter);
                if (skillConfig != null)
                {
                    for (int i = 0; i < star; i++)
                    {
                        // Stars past the table length were awakened at cost 0 (see
                        // CMD_HEROSPIRIT_SKILL_AWAKE), so stopping here refunds exactly what was
                        // paid.
                        if (skillConfig.Needs.Length <= i) break;
                        fullCount += skillConfig.Needs[i];
                    }
                }
                if (fullCount > 0)
                {
                    if (curPlan)
                    {
                        player.GiveBonus(1295, fullCount, "英魂重置", 0);
                    }
                    items[1295] = fullCount;
                }
            }
            else
            {
                // Ordinary cards cost one of each listed item for activation and one more per
                // star, so each entry refunds star + 1, and repeated ids accumulate. Example:
                // Needs [A, A, B] at star 2 returns A:6 and B:3. Star -1 gives 0 per entry.
                for (int i = 0; i < needs.Length; i++)
                {
                    int item = needs[i];
                    int count = star + 1;
                    if (curPlan)
                    {
                        player.GiveBonus(item, count, "英魂重置", 0);
                    }
                    if (!items.ContainsKey(item))
                    {
                        items[item] = 0;
                    }
                    items[item] += count;
                }
            }
            if (items.Count > 0)
            {
                //按方案记账
                foreach (var kv in items)
                {
                    // The negative amount undoes the ledger entry UseItem added, so plan switching
                    // sees the plan's remaining usage.
                    player.HeroSpiritInfo.AddPlanItemUse(plan, kv.Key, -kv.Value);
                }
            }
            return items;
        }

        /// <summary>
        /// 消耗道具(仅当前方案扣总包), 并累计方案使用量
        /// </summary>
        private static void UseItem(Player player, int itemId, int count, string logFrom, int plan)
        {
            // Plans other than the current one never touch the bag. Their costs exist only in the
            // ledger, which CMD_HEROSPIRIT_PLAN_SWITCH settles against the bag once that plan
            // becomes current.
            bool curPlan = plan == player.HeroSpiritInfo.Plan;
            if (curPlan)
            {
                player.CostItem(itemId, count, logFrom);
            }
            player.HeroSpiritInfo.AddPlanItemUse(plan, itemId, count);
        }

        /// <summary>
        /// 重置某个章节
        /// </summary>
        /// <returns>重置数量</returns>
        public static int ResetChapter(this HeroSpiritContainer self, Player player, int plan, int chapter)
        {
            // Resets every entity of one chapter in the given plan. The returned count includes
            // entities found inactive, such as wish-only entries.
            List<HeroSpiritConfig> items = HeroSpiritConfigCategory.Instance.GetConfigsByChapter(chapter);
            if (items.Count <= 0)
            {
                return 0;
            }
            int resetCount = 0;
            for (int i = 0; i < items.Count; i++)
            {
                HeroSpiritConfig config = items[i];
                int id = HeroSpiritEns.GetEnsId(plan, config.Id);
                HeroSpiritEns ens = self.Get(id);
                if (ens != null)
                {
                    resetCount++;
                    // Star and active state are read before the entity is zeroed or removed,
                    // because ReturnItems needs the values the card had.
                    int star = ens.Star;
                    bool isActive = ens.IsActive;
                    // Wish-marked entities are kept at Star 0 and inactive, so the wish flag
                    // survives the reset. All other entities leave the container.
                    if (ens.IsWish)
                    {
                        ens.Star = 0;
                        ens.IsActive = false;
                        ens.AfterEnsRefresh();
                    }
                    else
                    {
                        self.Remove(id);
                    }
                    if (isActive)
                    {
                        ReturnItems(player, config, star, plan);
                    }
                }
            }
            return resetCount;
        }

        /// <summary>
        /// 按章节上限自动激活和升星
        /// </summary>
        public static int QuickUpdate(this HeroSpiritContainer self, Player player, int plan)
        {
            // Activates and raises each available config as far as GetMaxUpdateStar allows,
            // keeping each capped chapter under its achievement upper limit. Returns the number of
            // configs changed.
            int updateCount = 0;
            HeroSpiritInfo info = player.HeroSpiritInfo;
            List<int> chapterOrder = info.GetPlanChapterOrder(plan);
            Dictionary<int, int> chapterLeft = new Dictionary<int, int>();
            // chapterOrder is read by position for MaxChapter entries. An upper of 0 means no cap:
            // the chapter gets no entry and later falls back to int.MaxValue. The budget is stored
            // under chapter + 1, the value matched against config.Chapter below. Example: upper
            // 500 with 320 already achieved leaves 180.
            for (int i = 0, count = HeroSpiritConfigCategory.Instance.MaxChapter; i < count; i++)
            {
                int chapter = chapterOrder[i];                 //获取设置的章节顺序
                int upper = info.GetPlanChapterUpper(plan, chapter);
                if (upper != 0)
                {
                    chapterLeft[chapter + 1] = upper - ((IRoleContainer) self).Domain.HeroSpiritContainer.GetChapterAchieve(plan, chapter + 1);
                }
            }
            // Configs are served in the returned order, so earlier ones take a shared chapter
            // budget first.
            List<int> availableConfigs = info.GetAvailableConfigs(plan);
            for (int i = 0; i < availableConfigs.Count; i++)
            {
                int configId = availableConfigs[i];
                HeroSpiritConfig config = HeroSpiritConfigCategory.Instance.Get(configId);
                //可升星数量
                int canUpdate = chapterLeft.ContainsKey(config.Chapter) ? chapterLeft[config.Chapter] : int.MaxValue;
                // count covers activation as well as stars, so each listed item is charged count
                // times below.
                int count = config.GetMaxUpdateStar(player, plan, canUpdate);
                if (count > 0)
                {
                    for (int j = 0; j < config.Needs.Length; j++)
                    {
                        UseItem(player, config.Needs[j], count, "英魂", plan);
                    }
                    int id = HeroSpiritEns.GetEnsId(plan, configId);
                    HeroSpiritEns ens = self.Get(id);
                    if (ens == null)
                    {
                        ens = self.New(RadixHelper.UID(id), new DData()) as HeroSpiritEns;
                    }
                    // Activation uses one step of count and config.Achieve of budget; the
                    // remaining steps become stars at StarAchieve each. Example: count 3 on an
                    // inactive card gives activation plus 2 stars and lowers the budget by Achieve
                    // + 2 * StarAchieve.
                    if (!ens.IsActive)
                    {
                        ens.IsActive = true;
                        count--;
                        canUpdate -= config.Achieve;
                    }
                    ens.Star += count;
                    canUpdate -= config.StarAchieve * count;
                    // Only capped chapters are tracked. Uncapped ones start again at int.MaxValue
                    // for every config.
                    if (chapterLeft.ContainsKey(config.Chapter))
                    {
                        chapterLeft[config.Chapter] = canUpdate;
                    }
                    ens.AfterEnsRefresh();
                    updateCount++;
                }
            }
            return updateCount;
        }

        /// <summary>
        /// 尝试从商店购买缺少的道具
        /// </summary>
        private static string TryBuyShop(Player player, int[] needs)
        {
            // Searches only shop 25. For each needed item with none in the bag, buys one unit from
            // the first listing that sells it. Returns the shop's error text on a failed purchase,
            // otherwise null.
            PlayShop shops = player.Shops.Get(25);
            if (shops == null)
            {
                return "Data_Error";
            }
            for (int i = 0; i < needs.Length; i++)
            {
                int need = needs[i];
                // Items already held are skipped. A repeated id in needs is skipped once the first
                // purchase has put one in the bag.
                long num = player.GetItemNum(need);
                if (num > 0)
                {
                    continue;
                }
                foreach (var shop in shops.ShopItems)
                {
                    DData item = shop.Value as DData;
                    int good = Convert.ToInt32(item.QueryInt("item", 0));
                    if (good != need)
                    {
                        continue;
                    }
                    int id = (int) RadixHelper.UID(shop.Key);
                    PlayShopConfig cfg = shops.GetGoodsConfig(id);
                    // A missing goods config or a sold-out limited listing ends the search for
                    // this item without an error, and the loop moves on to the next need.
                    if (cfg == null || cfg.Limit > 0 && shops.IsSellout(id, 1))
                    {
                        break;
                    }
                    // A success stops the scan for this item after one unit; a failure aborts the
                    // whole loop and its text goes to the caller.
                    string err = ShopComponentSystem.BuyItem(SingleComponent<ShopComponent>.Instance, player.Role, 25, id, good, 1);
                    if (string.IsNullOrEmpty(err))
                    {
                        break;
                    }
                    return err;
                }
            }
            return null;
        }

        /// <summary>
        /// 激活
        /// </summary>
        public static async ETTask<DData> CMD_HEROSPIRIT_ACTIVE(this HeroSpiritContainer self, Player player, DData args)
        {
            // Activates a non-skill card in any plan and charges one unit of each listed item.
            // isQuick is accepted only for the current plan.
            int plan = args.QueryInt("plan");
            int configId = args.QueryInt("configId");
            bool isQuick = args.QueryBoolean("isQuick");
            HeroSpiritInfo info = player.HeroSpiritInfo;
            bool isNowPlan = plan == info.Plan;
            if (isQuick && !isNowPlan)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            HeroSpiritConfig config = HeroSpiritConfigCategory.Instance.Get(configId);
            if (config == null || config.Disable || config.IsSkill())
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int id = HeroSpiritEns.GetEnsId(plan, configId);
            HeroSpiritEns ens = self.Get(id);
            // An entity may already exist inactive, for example after a wish toggle or a reset of
            // a wish card. Only an active one is rejected.
            if (ens != null && ens.IsActive)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            string err = config.IsSatisfy(player, plan, isQuick);
            // The two tolerated codes let the request proceed. Every other non-empty code,
            // whatever its cause, reaches the client as NotEnough_Item.
            if (!string.IsNullOrEmpty(err) && err != "HeroSpirit_Need_Comp" && err != "HeroSpirit_Need_Shop")
            {
                return ResponseUtil.CommonError("NotEnough_Item");
            }
            int[] needs = config.Needs;
            // Missing items are bought before the UseItem loop charges them, and a purchase
            // failure returns before anything is charged.
            if (err == "HeroSpirit_Need_Shop")
            {
                err = TryBuyShop(player, needs);
                if (!string.IsNullOrEmpty(err))
                {
                    return ResponseUtil.CommonError("NotEnough_Item");
                }
                player.Role.Rewards.Clear();
            }
            // Each listed item costs one unit; for another plan this only records ledger usage.
            for (int i = 0; i < needs.Length; i++)
            {
                int item = needs[i];
                UseItem(player, item, 1, "英魂", plan);
            }
            if (ens == null)
            {
                ens = self.New(RadixHelper.UID(id), new DData()) as HeroSpiritEns;
            }
            ens.IsActive = true;
            ens.AfterEnsRefresh();
            // The cultivation refresh, client message and rank update happen only for the current
            // plan; other plans change without them.
            if (isNowPlan)
            {
                player.Role.CultivateData.RefreshHeroSpirit();
                player.AddExtraMessage(11, 46);

                //排行榜统计
                int planAchieve = self.GetTotalAchieve(plan);
                // MaxAchieve is one best value for the player across all plans, so the rank entry
                // and gift push fire only when this plan beats it.
                if (planAchieve > info.MaxAchieve)
                {
                    info.MaxAchieve = planAchieve;
                    await Api.Rank.TryInsertAsync(1019, ((IRoleContainer) self).Domain.Guid, planAchieve);
                    GiftPackComponentSystem.TryPushHeroSpirit(SingleComponent<GiftPackComponent>.Instance, player.Role, planAchieve);
                }
            }
            // The task record is added for every plan, unlike the refresh above.
            player.Role.AddTaskRecord(1143);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 升星
        /// </summary>
        public static async ETTask<DData> CMD_HEROSPIRIT_STAR(this HeroSpiritContainer self, Player player, DData args)
        {
            // Raises an active non-skill card by one star, using the same validation, shop
            // fallback and one-unit-per-item cost as activation.
            int plan = args.QueryInt("plan");
            int configId = args.QueryInt("configId");
            bool isQuick = args.QueryBoolean("isQuick");
            HeroSpiritInfo info = player.HeroSpiritInfo;
            bool isNowPlan = plan == info.Plan;
            if (isQuick && !isNowPlan)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            HeroSpiritConfig config = HeroSpiritConfigCategory.Instance.Get(configId);
            //技能系列不可通过卡片升级
            if (config == null || config.Disable || config.IsSkill())
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int id = HeroSpiritEns.GetEnsId(plan, configId);
            HeroSpiritEns ens = self.Get(id);
            // Starring needs an active entity, so an inactive wish entry is rejected here.
            if (ens == null || !ens.IsActive)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            string err = config.IsSatisfy(player, plan, isQuick);
            if (!string.IsNullOrEmpty(err) && err != "HeroSpirit_Need_Comp" && err != "HeroSpirit_Need_Shop")
            {
                return ResponseUtil.CommonError("NotEnough_Item");
            }
            int[] needs = config.Needs;
            if (err == "HeroSpirit_Need_Shop")
            {
                err = TryBuyShop(player, needs);
                if (!string.IsNullOrEmpty(err))
                {
                    return ResponseUtil.CommonError("NotEnough_Item");
                }
                player.Role.Rewards.Clear();
            }
            for (int i = 0; i < needs.Length; i++)
            {
                int item = needs[i];
                UseItem(player, item, 1, "英魂", plan);
            }
            // One star per request matches ReturnItems, which refunds star + 1 units per item:
            // activation plus these single-unit stars.
            ens.Star += 1;
            ens.AfterEnsRefresh();
            if (isNowPlan)
            {
                player.Role.CultivateData.RefreshHeroSpirit();
                player.AddExtraMessage(11, 46);

                //排行榜统计
                int planAchieve = self.GetTotalAchieve(plan);
                if (planAchieve > info.MaxAchieve)
                {
                    info.MaxAchieve = planAchieve;
                    await Api.Rank.TryInsertAsync(1019, ((IRoleContainer) self).Domain.Guid, planAchieve);
                    GiftPackComponentSystem.TryPushHeroSpirit(SingleComponent<GiftPackComponent>.Instance, player.Role, planAchieve);
                }
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 许愿池设置
        /// </summary>
        public static async ETTask<DData> CMD_HEROSPIRIT_WISH(this HeroSpiritContainer self, Player player, DData args)
        {
            // Toggles the wish flag for any config, skill ones included, in any plan, creating an
            // inactive entity if none exists. ResetChapter and the full resets in plan switching
            // and CMD_HEROSPIRIT_PLAN_UPDATEALL then zero a wished card instead of removing it.
            int plan = args.QueryInt("plan");
            int configId = args.QueryInt("configId", 0);
            HeroSpiritConfig config = HeroSpiritConfigCategory.Instance.Get(configId);
            if (config == null || config.Disable)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int id = HeroSpiritEns.GetEnsId(plan, configId);
            HeroSpiritEns ens = self.Get(id);
            if (ens == null)
            {
                ens = self.New(RadixHelper.UID(id), new DData()) as HeroSpiritEns;
            }
            // Bind does not read the wish flag, so nothing is charged or refreshed after the
            // toggle.
            ens.IsWish = !ens.IsWish;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 技能觉醒
        /// </summary>
        public static async ETTask<DData> CMD_HEROSPIRIT_SKILL_AWAKE(this HeroSpiritContainer self, Player player, DData args)
        {
            // Raises a skill entry one step and pays item 1295 from the chapter's skill table.
            // Affordability is checked against the plan's remaining allowance from
            // GetPlanItemRemain, not against the bag count.
            int plan = args.QueryInt("plan");
            int configId = args.QueryInt("configId", 0);
            HeroSpiritConfig config = HeroSpiritConfigCategory.Instance.Get(configId);
            if (config == null || config.Disable)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int id = HeroSpiritEns.GetEnsId(plan, configId);
            string err = config.IsSatisfySkill(self, plan);
            if (!string.IsNullOrEmpty(err))
            {
                return ResponseUtil.CommonError(err);
            }
            HeroSpiritInfo info = player.HeroSpiritInfo;
            bool isNowPlan = plan == info.Plan;
            HeroSpiritEns ens = self.Get(id);
            int curStar = ens?.Star ?? 0;
            HeroSpiritSkillConfig skillConfig = HeroSpiritSkillConfigCategory.Instance.Get(config.Chapter);
            // The cost is the table entry at the current star, and the step is free past the end
            // of the table or without a table. Example: Needs [10, 20, 30] costs 20 at star 1 and
            // 0 at star 3.
            int cost = skillConfig != null && skillConfig.Needs.Length > curStar ? skillConfig.Needs[curStar] : 0;
            int remain = info.GetPlanItemRemain(plan, 1295);
            if (cost > remain)
            {
                return ResponseUtil.CommonError("HeroSpirit_Awake_NoEnoughItem");
            }
            //技能激活或晋阶消耗
            UseItem(player, 1295, cost, "英魂", plan);
            // A new entity is marked active at once, since skill entries never go through
            // CMD_HEROSPIRIT_ACTIVE. An existing one, such as an inactive wish entry, keeps its
            // current flag.
            if (ens == null)
            {
                ens = self.New(RadixHelper.UID(id), new DData()) as HeroSpiritEns;
                ens.IsActive = true;
            }
            ens.Star++;
            ens.AfterEnsRefresh();
            if (isNowPlan)
            {
                player.Role.CultivateData.RefreshHeroSpirit();
                player.AddExtraMessage(11, 46);
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 重置
        /// </summary>
        public static async ETTask<DData> CMD_HEROSPIRIT_RESET(this HeroSpiritContainer self, Player player, DData args)
        {
            // Removes one active entity and refunds it. Unlike ResetChapter, a wish flag is not
            // kept, because the entity is removed outright.
            int plan = args.QueryInt("plan");
            int configId = args.QueryInt("configId", 0);
            HeroSpiritConfig config = HeroSpiritConfigCategory.Instance.Get(configId);
            if (config == null || config.Disable)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int id = HeroSpiritEns.GetEnsId(plan, configId);
            HeroSpiritEns ens = self.Get(id);
            if (ens == null || !ens.IsActive)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            HeroSpiritInfo info = player.HeroSpiritInfo;
            bool isNowPlan = plan == info.Plan;
            self.Remove(id);
            ReturnItems(player, config, ens.Star, plan);
            if (isNowPlan)
            {
                player.Role.CultivateData.RefreshHeroSpirit();
                player.AddExtraMessage(11, 46);
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 章节重置
        /// </summary>
        public static async ETTask<DData> CMD_HEROSPIRIT_RESET_CHAPTER(this HeroSpiritContainer self, Player player, DData args)
        {
            int chapter = args.QueryInt("chapter");

            // 10800 seconds is a three-hour cooldown per chapter number. GetChapterResetTime takes
            // no plan, so all plans share it.
            int timeSpan = DateMgr.Game.Now - player.HeroSpiritInfo.GetChapterResetTime(chapter);
            if (timeSpan < 10800)
            {
                return ResponseUtil.CommonError("HeroSpirit_ResetCoolDown2");
            }

            int plan = args.QueryInt("plan");
            // An empty reset returns before the cooldown is stamped, so it does not start the
            // timer.
            int num = self.ResetChapter(player, plan, chapter);
            if (num <= 0)
            {
                return ResponseUtil.CommonError("HeroSpirit_Reset_Null");
            }
            HeroSpiritInfo info = player.HeroSpiritInfo;
            bool isNowPlan = plan == info.Plan;
            //级联重置受影响的章节
            List<int> effectChapters = self.GetChapterResetEffect(plan, chapter);
            if (effectChapters.Count > 0)
            {
                for (int i = 0; i < effectChapters.Count; i++)
                {
                    self.ResetChapter(player, plan, effectChapters[i]);
                }
            }
            if (isNowPlan)
            {
                player.Role.CultivateData.RefreshHeroSpirit();
                player.AddExtraMessage(11, 46);
            }
            // The cooldown starts only after a successful reset, cascaded chapters included.
            info.SetChapterResetTime(chapter, DateMgr.Game.Now);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 按宝盒累计积分, 返回本次新增积分
        /// </summary>
        private static int AddSoulBoxScore(Player player, int key, int num)
        {
            // A missing score config or a non-positive score or count adds nothing. Example: score
            // 5 with num 10 adds 50 to record 1090, the running total that
            // CMD_HEROSPIRIT_DRAW_ACCU reads.
            int score = SoulBoxScoreConfigCategory.Instance.Get(key)?.Score ?? 0;
            if (score <= 0 || num <= 0)
            {
                return 0;
            }
            int add = score * num;
            player.AddRecord(1090, add);
            return add;
        }

        /// <summary>
        /// Opens num boxes of item key. Each box rolls a 1-based quality and gives a random item of
        /// that quality, and the draw also gives a fixed amount of item 1294 per box plus box
        /// score.
        /// </summary>
        public static async ETTask<DData> CMD_HEROSPIRIT_DRAW(this HeroSpiritContainer self, Player player, DData args)
        {
            int key = args.QueryInt("key");
            int num = args.QueryInt("num");
            // The box index is 1-based from key 1320. Example: key 1320 gives index 1 and key 1323
            // gives index 4; anything outside 1..HeroSpiritBoxItem.Length is rejected.
            int index = key - 1320 + 1;
            if (num <= 0 || index <= 0 || CommonConfig.HeroSpiritBoxItem.Length < index)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // Stock and the probability table are both checked before any box is consumed.
            if (player.GetItemNum(key) < num)
            {
                return ResponseUtil.CommonError("NotEnough_Item");
            }
            int[] prop = HeroSpiritDrawConfigCategory.Instance.GetBoxProp(key);
            if (prop == null || prop.Length == 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            player.CostItem(key, num, "英魂招募");

            // Box index 4 keeps a countdown in record 1088. At 0 it is unseeded and draws a fresh
            // value from 1 to 5; the draw that brings it to 0 is forced to top quality and leaves
            // -1. At -1 it is neither reseeded nor decremented. Example: seed 3 with num 5 forces
            // the third draw and stores -1.
            bool isFreeBox = index == 4;
            int freeTimes = player.GetRecord(1088);
            if (isFreeBox && freeTimes == 0)
            {
                freeTimes = RandomX.I.Next(5) + 1;
            }

            //动态宝箱保底
            bool useGuard = HeroSpiritBoxGuard.IsDynamicBox(index);
            // Dynamic boxes keep guarantee state in records 1548 to 1550, keyed by box index. The
            // state is loaded once, updated by reference on each draw and saved after the loop, so
            // it carries across requests. guardWork has the probability table's length.
            HeroSpiritBoxState guardState = new HeroSpiritBoxState();
            int[] guardWork = null;
            if (useGuard)
            {
                guardState.LastRedDraw = player.GetRecord(1548, index);
                guardState.MissCount = player.GetRecord(1549, index);
                guardState.NextGuard = player.GetRecord(1550, index);
                guardWork = new int[prop.Length];
            }

            //概率抽出的装备
            List<int> items = new List<int>();
            for (int i = 0; i < num; i++)
            {
                int quality;
                bool forceOrange = false;
                if (isFreeBox && freeTimes > 0)
                {
                    --freeTimes;
                }
                if (isFreeBox && 0 == freeTimes)
                {
                    forceOrange = true;
                    freeTimes = -1;
                }
                if (useGuard)
                {
                    HeroSpiritBoxDrawLog drawLog;
                    quality = HeroSpiritBoxGuard.ResolveQuality(index, prop, guardWork, RandomX.I, ref guardState, forceOrange, out drawLog);
                }
                else if (forceOrange)
                {
                    quality = prop.Length; // 免费宝箱计数到达时必出最高品质
                }
                else
                {
                    // Select returns a 0-based slot of prop. Adding one gives the 1-based scale on
                    // which prop.Length is the top quality.
                    quality = RandomX.I.Select(prop) + 1;
                }
                // The item pool depends on the box index and the rolled quality, and one entry is
                // picked uniformly.
                List<int> itemIds = HeroSpiritDrawConfigCategory.Instance.GetItemList(index, quality);
                int itemIndex = RandomX.I.Next(itemIds.Count);
                int item = itemIds[itemIndex];
                items.Add(item);
                player.GiveBonus(item, 1, "英魂招募");
                // Qualities 4 and above trigger a broadcast naming the player, the box key and the
                // item.
                if (quality >= 4)
                {
                    Api.Horn.SendDist(HornType.SpiritDraw, player.Name, key, item);
                }
            }
            // The countdown is saved only for the free box, including the spent -1 state.
            if (isFreeBox)
            {
                player.SetRecord(1088, freeTimes);
            }
            if (useGuard)
            {
                player.SetRecord(1548, index, guardState.LastRedDraw);
                player.SetRecord(1549, index, guardState.MissCount);
                player.SetRecord(1550, index, guardState.NextGuard);
            }

            //抽英魂必得对应道具
            int milestone = CommonConfig.HeroSpiritBoxItem[index - 1] * num;
            player.GiveBonus(1294, milestone, "英魂招募");
            player.Role.AddTaskRecord(1144, num);

            //累计宝盒积分
            int soulScore = AddSoulBoxScore(player, key, num);
            // The response lists the items in draw order, plus the item 1294 amount and the score
            // gained.
            DData result = new DData();
            result.Set("items", items);
            result.Set("coin", milestone);
            result.Set("score", soulScore);
            return result;
        }

        /// <summary>
        /// Claims every accumulation tier reached in the current cycle. Record 1090 is the lifetime
        /// score, record 1091 the number of finished cycles and Profile.SoulBoxAccuRec the highest
        /// tier Count already claimed. The largest tier's Count is the cycle length.
        /// </summary>
        public static async ETTask<DData> CMD_HEROSPIRIT_DRAW_ACCU(this HeroSpiritContainer self, Player player, DData args)
        {
            SoulBoxAccuConfig last = SoulBoxAccuConfigCategory.Instance.GetMax();
            if (last == null || last.Count <= 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int group = player.GetRecord(1091);
            int score = GetSoulBoxAccuCycleScore(
                player.GetRecord(1090), group, last.Count);
            int claimed = player.Profile.SoulBoxAccuRec;
            int maxCount = last.Count;
            List<BonusInfo> rewards = new List<BonusInfo>();
            // Tiers are visited by id from 1 up to the largest id. A tier whose Count lies above
            // claimed and at most the cycle score is granted and becomes the new claimed mark, so
            // later tiers stay claimable only if Count rises with id. Example: tiers 20, 50, 100
            // with claimed 20 and cycle score 60 grant only tier 50.
            for (int i = 0; i < last.Id; i++)
            {
                SoulBoxAccuConfig accu = SoulBoxAccuConfigCategory.Instance.Get(i + 1);
                if (accu == null || claimed >= accu.Count || score < accu.Count)
                {
                    continue;
                }
                List<BonusInfo> bonusInfos = accu.GetBonusInfos();
                if (bonusInfos.Count > 0)
                {
                    rewards.AddRange(bonusInfos);
                }
                claimed = accu.Count;
            }

            if (rewards.Count > 0)
            {
                player.GiveBonus(rewards, "英魂宝盒累开", 0);
                // Reaching the largest tier closes the cycle: claimed restarts at 0 and the cycle
                // counter grows. Example: maxCount 100, total 300 and group 2 give cycle score
                // 100; claiming tier 100 sets group 3, and the cycle score drops to 0.
                if (claimed >= maxCount)
                {
                    claimed = 0;
                    player.AddRecord(1091, 1);
                }
                // Nothing is saved when no tier paid out, even if tiers with empty bonus lists
                // qualified.
                player.Profile.SoulBoxAccuRec = claimed;
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 切换英魂方案，差值补偿
        /// </summary>
        public static async ETTask<DData> CMD_HEROSPIRIT_PLAN_SWITCH(this HeroSpiritContainer self, Player player, DData args)
        {
            // Makes another plan current and settles the bag: the current plan's ledger usage is
            // given back and the target plan's usage is charged. When the bag cannot cover the
            // target, the target plan is cleared and rebuilt by QuickUpdate from what the player
            // has.
            int plan = args.QueryInt("plan");
            //方案相同, 忽略
            HeroSpiritInfo info = player.HeroSpiritInfo;
            if (plan == info.Plan)
            {
                return ResponseUtil.Success;
            }

            //3小时CD
            int timeSpan = DateMgr.Game.Now - player.HeroSpiritInfo.ResetTime;
            // The cooldown uses info.ResetTime, one timestamp for all switches.
            if (timeSpan < 10800)
            {
                return ResponseUtil.CommonError("HeroSpirit_ResetCoolDown2");
            }

            //当前已使用
            DData itemFrom = info.GetPlanItems(info.Plan);
            //可用使用
            DData itemTo = info.GetPlanItems(plan);
            // Ledger keys are item ids stored as strings, and non-numeric keys are skipped.
            Dictionary<int, int> itemFromCfg = new Dictionary<int, int>(); 
            Dictionary<int, int> itemToCfg = new Dictionary<int, int>();
            //统计当前道具使用
            foreach (string itemKey in itemFrom.Keys)
            {
                if (!int.TryParse(itemKey, out var item))
                {
                    continue;
                }
                if (!itemFromCfg.ContainsKey(item))
                {
                    itemFromCfg[item] = 0;
                }
                itemFromCfg[item] += itemFrom.QueryInt(itemKey);
            }//统计可使用
            bool isLack = false;//可用道具小于当前已用道具
            foreach (string itemKey in itemTo.Keys)
            {
                if (!int.TryParse(itemKey, out var item))
                {
                    continue;
                }
                if (!itemToCfg.ContainsKey(item))
                {
                    itemToCfg[item] = 0;
                }
                itemToCfg[item] += itemTo.QueryInt(itemKey);
                // Coverage for a target item is the current plan's ledger usage plus the bag,
                // since that usage is returned on switching. Example: current A:4 and bag A:3
                // against a target of A:10 gives 7 < 10, so the target lacks.
                long has = itemFromCfg.ContainsKey(item) ? itemFromCfg[item] : 0;
                //加上总包数量
                has += player.GetItemNum(item);
                if (has < itemToCfg[item])
                {
                    isLack = true;
                    // The break leaves itemToCfg partly filled. Only the non-lacking branch reads
                    // it, and that branch runs only when the loop finished.
                    break;
                }
            }

            if (isLack)
            {
                // The target plan is not current yet, so ReturnItems only reduces its ledger and
                // nothing enters the bag. Active entities are zeroed when wish-marked and removed
                // otherwise, as in ResetChapter.
                foreach (var config in HeroSpiritConfigCategory.Instance.GetAll())
                {
                    HeroSpiritConfig cfg = (HeroSpiritConfig) config;
                    int id = HeroSpiritEns.GetEnsId(plan, cfg.Id);
                    HeroSpiritEns ens = self.Get(id);
                    if (ens != null && ens.IsActive)
                    {
                        int star = ens.Star;
                        bool isActive = ens.IsActive;
                        if (ens.IsWish)
                        {
                            ens.Star = 0;
                            ens.IsActive = false;
                            ens.AfterEnsRefresh();
                        }
                        else
                        {
                            self.Remove(id);
                        }
                        if (isActive)
                        {
                            ReturnItems(player, cfg, star, plan);
                        }
                    }
                }
                // The old plan's full usage then returns to the bag, and negative totals are only
                // logged. The old plan keeps its entities and ledger, so its costs stay
                // ledger-only until it is current again.
                foreach (int oldItem in itemFromCfg.Keys)
                {
                    int cnt = itemFromCfg[oldItem];
                    if (0 == cnt)
                    {
                        continue;
                    }
                    if (cnt > 0)
                    {
                        player.GiveBonus(oldItem, itemFromCfg[oldItem], "英魂方案切换");
                    }
                    else
                    {
                        player.LogError($"英魂录切换方案[{info.Plan}->{plan}] 使用道具异常 : {oldItem}  {cnt}");
                    }
                }
            }
            else
            {
                // Net settlement per item is old usage minus target usage: a positive result is
                // returned and a negative one is charged. Example: old A:10 against target A:4
                // returns 6, and a target B:5 absent from the old plan charges 5.
                foreach (int newItem in itemToCfg.Keys)
                {
                    if (!itemFromCfg.ContainsKey(newItem))
                    {
                        itemFromCfg[newItem] = 0;
                    }
                    itemFromCfg[newItem] -= itemToCfg[newItem];
                }

                foreach (int newItem in itemFromCfg.Keys)
                {
                    int cnt = itemFromCfg[newItem];
                    if (0 == cnt)
                    {
                        continue;
                    }
                    if (cnt > 0)
                    {
                        player.GiveBonus(newItem, itemFromCfg[newItem], "英魂方案切换");
                    }
                    else
                    {
                        player.CostItem(newItem, -cnt, "英魂方案切换");
                    }
                }
            }

            // The plan is switched before QuickUpdate, so its UseItem calls charge the bag for the
            // now-current plan.
            info.Plan = plan;
            if (isLack)
            {
                self.QuickUpdate(player, plan);
            }
            info.ResetTime = DateMgr.Game.Now;
            player.Role.CultivateData.RefreshHeroSpirit();
            player.AddExtraMessage(11, 46);

            //排行榜统计
            int planAchieve = self.GetTotalAchieve(plan);
            if (planAchieve > info.MaxAchieve)
            {
                info.MaxAchieve = planAchieve;
                await Api.Rank.TryInsertAsync(1019, ((IRoleContainer) self).Domain.Guid, planAchieve);
                GiftPackComponentSystem.TryPushHeroSpirit(SingleComponent<GiftPackComponent>.Instance, player.Role, planAchieve);
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 方案重命名
        /// </summary>
        public static async ETTask<DData> CMD_HEROSPIRIT_PLAN_RENAME(this HeroSpiritContainer self, Player player, DData args)
        {
            int plan = args.QueryInt("plan");
            string name = args.QueryString("name");
            HeroSpiritInfo info = player.HeroSpiritInfo;
            string err = SingleComponent<PlayerHelper>.Instance.VerifyHeroSpiritPlanName(name);
            if (err != null)
            {
                return ResponseUtil.CommonError(err);
            }
            // The width cut runs after verification, so a verified name may still be shortened.
            name = CommonUtil.CutStringByWidth(name, 10);
            info.SetPlanName(plan, name);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 方案属性排序设置
        /// </summary>
        public static async ETTask<DData> CMD_HEROSPIRIT_PLAN_ATTR_ORDER(this HeroSpiritContainer self, Player player, DData args)
        {
            int plan = args.QueryInt("plan");
            int from = args.QueryInt("from");
            int to = args.QueryInt("to");
            if (from == to)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            HeroSpiritInfo info = player.HeroSpiritInfo;
            List<int> configIds = info.GetPlanOrder(plan);
            if (from < 0 || to < 0 || configIds.Count <= from || configIds.Count <= to)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // Moves one entry by removing it and then inserting it at to on the shortened list.
            // Example: [a, b, c, d] with from 0 and to 2 becomes [b, c, a, d]. Indexes checked
            // against the original length stay valid for Insert, which accepts Count.
            int keep = configIds[from];
            configIds.RemoveAt(from);
            configIds.Insert(to, keep);
            info.SetPlanOrder(plan, configIds);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 方案属性开启/关闭设置
        /// </summary>
        public static async ETTask<DData> CMD_HEROSPIRIT_PLAN_ATTR_DISABLE(this HeroSpiritContainer self, Player player, DData args)
        {
            int plan = args.QueryInt("plan");
            int index = args.QueryInt("index");
            bool value = args.QueryBoolean("value");
            HeroSpiritInfo info = player.HeroSpiritInfo;
            info.SetPlanDisable(plan, index, value);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 重置
        /// </summary>
        public static async ETTask<DData> CMD_HEROSPIRIT_PLAN_RESET(this HeroSpiritContainer self, Player player, DData args)
        {
            // Resets only skill entries of a plan and refunds their item 1295 cost. Entities are
            // removed, so wish flags are not kept, and the refresh runs only for the current plan
            // when something changed.
            List<HeroSpiritConfig> configs = HeroSpiritConfigCategory.Instance.GetAllSkillList();
            if (configs.Count <= 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int plan = args.QueryInt("plan");
            HeroSpiritInfo info = player.HeroSpiritInfo;
            bool isNowPlan = plan == info.Plan;
            bool needRefresh = false;
            for (int i = 0; i < configs.Count; i++)
            {
                HeroSpiritConfig config = configs[i];
                int id = HeroSpiritEns.GetEnsId(plan, config.Id);
                HeroSpiritEns ens = self.Get(id);
                if (ens != null && ens.IsActive)
                {
                    int star = ens.Star;
                    self.Remove(id);
                    ReturnItems(player, config, star, plan);
                    needRefresh = true;
                }
            }
            if (isNowPlan && needRefresh)
            {
                player.Role.CultivateData.RefreshHeroSpirit();
                player.AddExtraMessage(11, 46);
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 快速更新
        /// </summary>
        public static async ETTask<DData> CMD_HEROSPIRIT_PLAN_UPDATE(this HeroSpiritContainer self, Player player, DData args)
        {
            int plan = args.QueryInt("plan");
            HeroSpiritInfo info = player.HeroSpiritInfo;
            bool isNowPlan = plan == info.Plan;
            // QuickUpdate may run for a non-current plan, in which case only that plan's ledger
            // and entities change.
            int updateCount = self.QuickUpdate(player, plan);
            if (updateCount <= 0)
            {
                return ResponseUtil.CommonError("HeroSpirit_Refresh_Null");
            }

            if (isNowPlan)
            {
                player.Role.CultivateData.RefreshHeroSpirit();
                player.AddExtraMessage(11, 46);

                //排行榜统计
                int planAchieve = self.GetTotalAchieve(plan);
                if (planAchieve > info.MaxAchieve)
                {
                    info.MaxAchieve = planAchieve;
                    await Api.Rank.TryInsertAsync(1019, ((IRoleContainer) self).Domain.Guid, planAchieve);
                    GiftPackComponentSystem.TryPushHeroSpirit(SingleComponent<GiftPackComponent>.Instance, player.Role, planAchieve);
                }
            }

            return ResponseUtil.Success;
        }

        /// <summary>
        /// 快速升级
        /// </summary>
        public static async ETTask<DData> CMD_HEROSPIRIT_PLAN_UPDATEALL(this HeroSpiritContainer self, Player player, DData args)
        {
            //重置
            int plan = args.QueryInt("plan");
            // Clears every active entity of the plan, as plan switching does when the target
            // lacks, and then re-applies QuickUpdate. For the current plan the refunds reach the
            // bag first, so the rebuild can spend them. The request fails only when neither step
            // did anything.
            int resetCount = 0;
            foreach (var config in HeroSpiritConfigCategory.Instance.GetAll())
            {
                HeroSpiritConfig cfg = (HeroSpiritConfig) config;
                int id = HeroSpiritEns.GetEnsId(plan, cfg.Id);
                HeroSpiritEns ens = self.Get(id);
                if (ens != null && ens.IsActive)
                {
                    int star = ens.Star;
                    bool isActive = ens.IsActive;
                    if (ens.IsWish)
                    {
                        ens.Star = 0;
                        ens.IsActive = false;
                        ens.AfterEnsRefresh();
                    }
                    else
                    {
                        self.Remove(id);
                    }
                    if (isActive)
                    {
                        ReturnItems(player, cfg, star, plan);
                        ++resetCount;
                    }
                }
            }
            //升级
            HeroSpiritInfo info = player.HeroSpiritInfo;
            bool isNowPlan = plan == info.Plan;
            int updateCount = self.QuickUpdate(player, plan);
            if (resetCount <= 0 && updateCount <= 0)
            {
                return ResponseUtil.CommonError("HeroSpirit_Refresh_Null");
            }

            if (isNowPlan)
            {
                player.Role.CultivateData.RefreshHeroSpirit();
                player.AddExtraMessage(11, 46);

                //排行榜统计
                int planAchieve = self.GetTotalAchieve(plan);
                if (planAchieve > info.MaxAchieve)
                {
                    info.MaxAchieve = planAchieve;
                    await Api.Rank.TryInsertAsync(1019, ((IRoleContainer) self).Domain.Guid, planAchieve);
                    GiftPackComponentSystem.TryPushHeroSpirit(SingleComponent<GiftPackComponent>.Instance, player.Role, planAchieve);
                }
            }

            return ResponseUtil.Success;
        }

        /// <summary>
        /// 章节配置设置
        /// </summary>
        public static async ETTask<DData> CMD_HEROSPIRIT_PLAN_CHAPTERCONFIG(this HeroSpiritContainer self, Player player, DData args)
        {
            int plan = args.QueryInt("plan");
            List<int> orders = args.QueryIntList("orders");
            List<bool> disables = args.QueryBooleanList("disables");
            List<int> values = args.QueryIntList("values");
            // The three lists may be shorter than MaxChapter but not longer, and they are stored
            // as given.
            if (orders == null || disables == null || values == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int max = HeroSpiritConfigCategory.Instance.MaxChapter;
            if (orders.Count > max || disables.Count > max || values.Count > max)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            HeroSpiritInfo info = player.HeroSpiritInfo;
            info.SetPlanChapterOrder(plan, orders);
            info.SetPlanChapterDisable(plan, disables);
            info.SetPlanChapterUpper(plan, values);
            return ResponseUtil.Success;
        }

        public static void Awake(this HeroSpiritContainer self)
        {
            self.Bind();
        }

        /// <summary>
        /// Adds or removes one entity's share of the plan's attribute totals and achievement sums.
        /// Skill configs contribute attributes but no chapter or total achievement.
        /// </summary>
        public static void Bind(HeroSpiritContainer self, HeroSpiritEns entity, bool add)
        {
            int plan = entity.Plan;
            HeroSpiritConfig config = entity.Config();
            if (config == null)
            {
                Log.Error($"存在错误的英魂实体： {plan} - {entity.ClassId}");
                return;
            }
            int chapter = config.Chapter;
            DData attr = self.GetTotalAttr(plan);
            Dictionary<int, int> chapterAchieve = self.GetChapterAchieveDict(plan);
            // An inactive entity is applied with star -1, the same scale ReturnItems documents.
            int starNum = !entity.IsActive ? -1 : entity.Star;
            bool isSkill = config.IsSkill();
            if (add)
            {
                entity.Achieve = entity.CalAchieve();
                config.RefreshAttr(attr, starNum, true);
                if (!isSkill)
                {
                    if (!chapterAchieve.ContainsKey(chapter))
                    {
                        chapterAchieve[chapter] = 0;
                    }
                    chapterAchieve[chapter] += entity.Achieve;
                    self.AddTotalAchieve(plan, entity.Achieve);
                }
            }
            else if (entity.Achieve > 0)
            {
                // Removal runs only for an entity that recorded achievement, and zeroing Achieve
                // afterwards stops a second removal from subtracting again. Removal takes its star
                // from CalStar() rather than the rule used when adding.
                config.RefreshAttr(attr, entity.CalStar(), false);
                if (!isSkill)
                {
                    if (chapterAchieve.ContainsKey(chapter))
                    {
                        chapterAchieve[chapter] -= entity.Achieve;
                    }
                    self.AddTotalAchieve(plan, -entity.Achieve);
                }
                entity.Achieve = 0;
            }
            
        }

        public static HeroSpiritEns GetEns(this HeroSpiritContainer self, int plan, int configId)
        {
            int id = HeroSpiritEns.GetEnsId(plan, configId);
            return self.Get(id);
        }

        /// <summary>
        /// 章节属性加成解锁
        /// </summary>
        public static bool IsChapterUnlock(this HeroSpiritContainer self, int plan, int chapter)
        {
            // Chapter 1 and below always unlock, and chapters past the threshold table never do.
            int total = self.GetTotalAchieve(plan);
            int unlockCond = GetUnlockCond(chapter);
            return total >= unlockCond;
        }

        /// <summary>
        /// 重置某个章节后, 需级联重置的章节列表
        /// </summary>
        public static List<int> GetChapterResetEffect(this HeroSpiritContainer self, int plan, int chapter)
        {
            // Walks chapters 1 to MaxChapter and leaves out the reset chapter's own achievement.
            // Earlier chapters add to a running sum. A later chapter stays when the sum meets its
            // threshold and then adds its own achievement; once one fails, every following chapter
            // is listed. Example: resetting chapter 2 with chapter 1 at 120, chapter 3 needing 100
            // with 20 achieved, and chapter 4 needing 150 lists chapter 4 onward.
            List<int> changedChapters = new List<int>();
            int chapterAmount = 0;
            for (int toChapter = HeroSpiritConfigCategory.Instance.MaxChapter, i = 1; i <= toChapter; i++)
            {
                if (i < chapter)
                {
                    chapterAmount += self.GetChapterAchieve(plan, i);
                }
                else if (i != chapter)
                {
                    int unlockCond = GetUnlockCond(i);
                    //后续长度不够
                    if (chapterAmount < unlockCond || changedChapters.Count > 0)
                    {
                        changedChapters.Add(i);
                    }
                    else
                    {
                        chapterAmount += self.GetChapterAchieve(plan, i);
                    }
                }
            }
            return changedChapters;
        }

        /// <summary>
        /// 是否激活
        /// </summary>
        public static bool IsActive(this HeroSpiritContainer self, int plan, int configId)
        {
            int id = HeroSpiritEns.GetEnsId(plan, configId);
            HeroSpiritEns ens = self.Get(id);
            if (ens == null || !ens.IsActive)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否满星
        /// </summary>
        public static bool IsMaxStar(this HeroSpiritContainer self, int plan, int configId)
        {
            int id = HeroSpiritEns.GetEnsId(plan, configId);
            HeroSpiritEns ens = self.Get(id);
            if (ens == null || !ens.IsActive)
            {
                return false;
            }
            // The ceiling is the config's Star field, and inactive or missing entities never count
            // as full.
            return ens.Star >= ens.Config().Star;
        }
        
        /// <summary>
        /// 获取激活解锁后续章节所需英魂战力
        /// </summary>
        public static int GetUnlockCond(int chapter)
        {
            // HeroSpiritChapterCond is indexed by chapter - 1, so chapter 3 reads slot 2. Slot 0
            // is never read, because chapter 1 returns 0 first.
            if (chapter <= 1)
            {
                return 0;
            }
            else if (CommonConfig.HeroSpiritChapterCond.Length < chapter)
            {
                return int.MaxValue;
            }
            int unlockCond = CommonConfig.HeroSpiritChapterCond[chapter - 1];
            return unlockCond;
        }

        /// <summary>
        /// 当前累开周期内的动态计数
        /// </summary>
        public static int GetSoulBoxAccuCycleScore(int totalScore, int group, int maxCount)
        {
            if (maxCount <= 0)
            {
                return 0;
            }
            // Subtracts the finished cycles and clamps the result to 0..maxCount, with long
            // keeping group * maxCount from overflowing int. Example: maxCount 100 and group 2
            // give 50 for total 250 and 100 for total 450.
            long score = totalScore - (long) group * maxCount;
            if (score <= 0)
            {
                return 0;
            }
            if (score < maxCount)
            {
                return (int) score;
            }
            return maxCount;
        }

        /// <summary>
        /// 是否有可领取的累开奖励
        /// </summary>
        public static bool HasSoulBoxAccuReward(int totalScore, int group, int claimed)
        {
            // Applies the same tier rule as CMD_HEROSPIRIT_DRAW_ACCU, claimed below a tier's Count
            // and cycle score at or above it. Each tier is checked on its own without advancing
            // claimed, and a missing id reads as Count 0.
            SoulBoxAccuConfig last = SoulBoxAccuConfigCategory.Instance.GetMax();
            int maxCount = last.Count;
            int score = GetSoulBoxAccuCycleScore(totalScore, group, maxCount);
            for (int i = 1; i <= last.Id; i++)
            {
                int count = SoulBoxAccuConfigCategory.Instance.Get(i)?.Count ?? 0;
                if (claimed < count && score >= count)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
