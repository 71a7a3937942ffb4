/*
 * Runs fishing for a role: casting, buying and claiming item 1282, upgrading and starring up the
 * rod, switching pond, toggling auto mode, and selling stored fish. A cast spends one 1282 and
 * rolls either junk or a fish whose quality depends on rod level plus a pity counter. It then
 * raises that fish's amount, best size and stored price. Selling turns stored amounts into 1280
 * rewards, per-fish experience and fishing experience. Every rod change, and any experience gain
 * from selling, recomputes cultivate attributes and queues the matching PlayerPassiveID message.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_FISHING : RoleCommand
    {
        public override ushort GetMsgID() { return 9050; }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // Flag a makes this cast also sell every stored fish of the caught kind.
            bool sell = args.QueryBoolean("a");
            bool quick = args.QueryBoolean("b");

            // 校验鱼塘
            GroupConfig group = FishFarmConfigCategory.Instance.GetGroup(role.FishingInfo.FishFarm);
            // The pond must resolve to a group before any item is spent.
            if (group == null)
                return ResponseUtil.CommonError("Data_Error");

            // 校验鱼饵
            if (!role.CheckCost(1282, 1))
                return ResponseUtil.CommonError("NotEnough_Bait");
            role.CostItem(1282, 1, "钓鱼", true);

            bool isNew = false;
            int fishExp = 0;
            // FishTime is a pity counter. It rises on every cast, junk included, and resets when
            // quality 4 is forced or a rolled quality reaches Red.
            role.FishingInfo.FishTime += 1;

            int fishId = 0;
            if (role.FishingInfo.RollFishingJunk())
            {
                // Junk is picked uniformly at random from the config list under key 0.
                var junks = FishConfigCategory.Instance.GetConfig(0);
                var cfg = junks[RandomX.I.Next(junks.Count)];
                fishId = cfg.Id;
            }
            else
            {
                int quality = 0;
                // Reaching 50 forces quality 4 instead of rolling. For example, FishTime 49 before
                // this cast becomes 50 here and triggers the forced quality.
                if (role.FishingInfo.FishTime >= 50)
                {
                    quality = 4;
                    role.FishingInfo.FishTime = 0;
                }
                else
                {
                    quality = FishRateConfigCategory.Instance.GetRandomQuality(role.FishingInfo.FishingRodLevel);
                    if (quality.IsQualityGreaterOrEqual(Quality.Red))
                        role.FishingInfo.FishTime = 0;
                }

                fishId = FishConfigCategory.Instance.GetRandomFish(role.FishingInfo.FishFarm, quality);
            }

            if (fishId <= 0)
                return ResponseUtil.CommonError("Data_Error");

            FishConfig config = FishConfigCategory.Instance.Get(fishId);

            FishEns fishEns = role.Fishs.Get(fishId);
            // A first catch creates the entry, refreshes fish attributes, and reports isNew to the
            // client.
            if (fishEns == null)
            {
                fishEns = role.Fishs.New(fishId.ToString(), new DData()) as FishEns;
                role.CultivateData.RefreshFishsAttr();
                role.AddExtraMessage(ExtraMessageType.Cultivate, (long)PlayerPassiveID.Fish);
                isNew = true;
            }

            fishEns.Amount++;
            int size = config.GetFishSize();
            // Only the largest size ever caught is kept, so a smaller catch leaves FishSize
            // unchanged.
            fishEns.FishSize = System.Math.Max(fishEns.FishSize, size);

            role.AddTaskRecord(1122, 1);
            role.AddDailyTaskProg(23, 1);

            // A fresh price is rolled on every catch and overwrites the stored one.
            fishEns.FishPrice = config.GetFishPrice();
            int price = fishEns.FishPrice;
            int exp = 0;
            if (sell)
            {
                // Selling clears the stored amount and converts all of it. The price is this
                // catch's price plus one fresh roll for each other stored fish; with amount 3 that
                // is the catch price plus two rolls.
                int amount = fishEns.Amount;
                fishEns.Amount = 0;
                fishEns.AddFishExp(amount);
                exp += role.FishingInfo.AddExp(amount);

                for (int i = 1; i < amount; i++)
                {
                    price += config.GetFishPrice();
                }

                role.GiveBonus(1280, price, "卖鱼", 1);

                // The extra bonus is given once per sell, and only when both its item id and its
                // count are positive.
                var extBonus = config.GetExtBonus();
                if (extBonus.Item1 > 0 && extBonus.Item2 > 0)
                {
                    role.GiveBonus(extBonus.Item1, extBonus.Item2, "卖鱼", 1);
                }
                fishEns.FishPrice = 0;

                // Attributes are refreshed only if fishing experience actually rose.
                if (exp > 0)
                {
                    role.CultivateData.RefreshFishingAttr();
                    role.AddExtraMessage(ExtraMessageType.Cultivate, (long)PlayerPassiveID.Fishing);
                }
            }

            DA.LogFishing(role, fishEns.FishId, fishEns.FishLevel, size);

            // p is the total price paid, or the single catch price when not selling. level is the
            // fishing experience gained.
            return new DData("id", fishEns.FishId, "s", size, "level", exp, "d", fishExp, "p", price, "n", isNew);
        }
    }

    /// <summary>
    /// 购买鱼饵
    /// </summary>
    public class CMD_FISHING_BUY : RoleCommand
    {
        public override ushort GetMsgID() { return 9051; }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            int amount = args.QueryInt("Amount");
            if (amount <= 0)
                return ResponseUtil.CommonError("Data_Error");

            // A request above GetBaitBuyCount is refused outright rather than trimmed.
            int maxCount = role.FishingInfo.GetBaitBuyCount();

            if (amount > maxCount)
                return ResponseUtil.CommonError("Fishing_NotBuyCount");

            int cost = role.FishingInfo.GetBaitCost();
            // The total is unit cost times amount (for example, 5 at 20 each is 100), and it is
            // checked before anything changes.
            if (!role.CheckDiamond(cost * amount))
                return ResponseUtil.CommonError("NotEnough_Diamond");

            // The purchase count is raised first, then diamonds are spent and the items granted.
            role.FishingInfo.BaitBuyCount += amount;
            role.UseDiamond(cost * amount, "钓鱼购买鱼饵");

            role.GiveBonus(1282, amount, "钓鱼购买鱼饵", 0);

            return ResponseUtil.Success;
        }
    }

    /// <summary>
    /// 鱼竿升级
    /// </summary>
    public class CMD_FISHING_ROD_UPGRADE : RoleCommand
    {
        public override ushort GetMsgID() { return 9052; }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            int level = role.FishingInfo.FishingRodLevel;

            FishRodLevelConfig config = FishRodLevelConfigCategory.Instance.Get(level);
            // No config for the current level means the rod is at its top level.
            if (config == null)
                return ResponseUtil.CommonError("Fishing_RodMaxLevel");

            int fishingLevel = FishLevelConfigCategory.Instance.Get(role.FishingInfo.FishingLevel).RodLevel;
            // The rod level may not exceed the RodLevel allowed by the config of the current
            // fishing level.
            if (level > fishingLevel)
                return ResponseUtil.CommonError("Fishing_Flv_Lock");

            if (!role.CheckCost(config.CostItem, config.CostCount))
                return ResponseUtil.CommonError("NotEnough_Material");

            role.CostItem(config.CostItem, config.CostCount, "钓鱼升级鱼竿", true);

            role.FishingInfo.FishingRodLevel += 1;

            role.CultivateData.RefreshFishRodAttr();
            role.AddExtraMessage(ExtraMessageType.Cultivate, (long)PlayerPassiveID.FishingRod);

            return ResponseUtil.Success;
        }
    }

    /// <summary>
    /// 鱼竿升星
    /// </summary>
    public class CMD_FISHING_ROD_STARUP : RoleCommand
    {
        public override ushort GetMsgID() { return 9053; }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // The cap comes from GetMax, and the config for the next star must also exist.
            if (role.FishingInfo.FishingRodStar >= FishRodStarConfigCategory.Instance.GetMax().Star)
                return ResponseUtil.CommonError("Fishing_RodMaxStar");

            int star = role.FishingInfo.FishingRodStar + 1;

            FishRodStarConfig config = FishRodStarConfigCategory.Instance.Get(star);
            if (config == null)
                return ResponseUtil.CommonError("Data_Error");

            if (!role.CheckCost(config.CostItem, config.CostCount))
                return ResponseUtil.CommonError("NotEnough_Material");

            role.CostItem(config.CostItem, config.CostCount, "钓鱼升星鱼竿", true);

            role.FishingInfo.FishingRodStar += 1;

            // Rod star affects rod, fishing and fish attributes, so all three are recomputed and
            // announced.
            role.CultivateData.RefreshFishRodAttr();

            role.CultivateData.RefreshFishingAttr();
            role.CultivateData.RefreshFishsAttr();
            role.AddExtraMessage(ExtraMessageType.Cultivate, (long)PlayerPassiveID.FishingRod);
            role.AddExtraMessage(ExtraMessageType.Cultivate, (long)PlayerPassiveID.Fishing);
            role.AddExtraMessage(ExtraMessageType.Cultivate, (long)PlayerPassiveID.Fish);

            return ResponseUtil.Success;
        }
    }

    /// <summary>
    /// 领取免费鱼饵
    /// </summary>
    public class CMD_FISHING_BALANCE : RoleCommand
    {
        public override ushort GetMsgID() { return 9054; }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // t selects a bit of FreeBait. The bit stays set after a claim, so the same index
            // answers Reward_Received on a second claim.
            int index = args.QueryInt("t");

            int bit = role.FishingInfo.FreeBait;
            if (BitsHelper.CheckBit(bit, index))
                return ResponseUtil.CommonError("Reward_Received");

            BitsHelper.SetBit(ref bit, index, true);
            role.FishingInfo.FreeBait = bit;

            // Each claim grants 5 of item 1282.
            role.GiveBonus(1282, 5, "钓鱼免费鱼饵", 0);

            return ResponseUtil.Success;
        }
    }

    /// <summary>
    /// 切换钓鱼池
    /// </summary>
    public class CMD_FISHING_FARM : RoleCommand
    {
        public override ushort GetMsgID() { return 9055; }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            int id = args.QueryInt("id");
            // Selecting the current pond again changes nothing and still answers Success.
            if (role.FishingInfo.FishFarm == id)
                return ResponseUtil.Success;

            role.FishingInfo.FishFarm = id;

            return ResponseUtil.Success;
        }
    }

    /// <summary>
    /// 自动钓鱼
    /// </summary>
    public class CMD_FISHING_AUTO : RoleCommand
    {
        public override ushort GetMsgID() { return 9056; }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            bool autoFishing = args.QueryBoolean("a");
            // Setting the same auto state again is a no-op Success.
            if (role.FishingInfo.FishAuto == autoFishing)
                return ResponseUtil.Success;

            role.FishingInfo.FishAuto = autoFishing;

            return ResponseUtil.Success;
        }
    }

    /// <summary>
    /// 卖常规的鱼
    /// </summary>
    public class CMD_FISHING_SELL : RoleCommand
    {
        public override ushort GetMsgID() { return 9057; }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            int exp = 0, price = 0;
            // Sells every kind with a positive amount. The first fish of a kind uses its stored
            // price, or a fresh roll if none is stored; each further fish gets its own roll and
            // its own 1280 reward.
            foreach (FishEns fishEns in role.Fishs.Values)
            {
                int amount = fishEns.Amount;
                if (fishEns.Amount > 0)
                {
                    FishConfig normalConfig = FishConfigCategory.Instance.Get(fishEns.FishId);
                    int prica = fishEns.FishPrice > 0 ? fishEns.FishPrice : normalConfig.GetFishPrice();
                    fishEns.Amount = 0;
                    fishEns.AddFishExp(amount);
                    exp += role.FishingInfo.AddExp(amount);
                    role.GiveBonus(1280, prica, "卖鱼", 101);
                    fishEns.FishPrice = 0;
                    price += prica;

                    var extBonus = normalConfig.GetExtBonus();
                    bool has = extBonus.Item1 > 0 && extBonus.Item2 > 0;

                    // The extra bonus is given with each further fish, amount minus one times, so
                    // a kind with amount 1 gets none.
                    for (int i = 1; i < amount; i++)
                    {
                        prica = normalConfig.GetFishPrice();
                        role.GiveBonus(1280, prica, "卖鱼", 101);
                        price += prica;

                        if (has)
                        {
                            role.GiveBonus(extBonus.Item1, extBonus.Item2, "卖鱼", 101);
                        }
                    }
                }
            }

            if (exp > 0)
            {
                role.CultivateData.RefreshFishingAttr();
                role.AddExtraMessage(ExtraMessageType.Cultivate, (long)PlayerPassiveID.Fishing);
            }

            // c carries the total 1280 paid across all kinds, and level carries the fishing
            // experience gained.
            DData data = new DData();
            data.Set("level", exp);
            data.Set("c", price);

            return data;
        }
    }
}
