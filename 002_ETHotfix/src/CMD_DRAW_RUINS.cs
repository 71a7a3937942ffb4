/*
 * Runs a ruins draw of one to ten pulls. Payment is settled first: a single pull can use a daily
 * free draw, otherwise the ruins item pays, otherwise diamonds pay within a daily cap. DrawRemnant
 * then grants each pull, and afterwards score, task, weekly, theme and global progress all grow by
 * the pull count. DrawRemnant reads the role's pity counters once, bumps them on every pull and
 * picks each reward from one of three sources: a fixed-turn voucher box, a counter-triggered
 * guarantee, or a weighted roll from the pool's box group. After each pull it exports the pending
 * bonus and turns collections the role already owned into chips. It adds one reply entry per
 * exported item.
 */
namespace ETHotfix
{
    using ETModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 遗迹抽奖
    /// </summary>
    public class CMD_DRAW_RUINS : RoleCommand
    {
        public override ushort GetMsgID()
        {
            // Message id that routes this request to the command.
            return 6180;
        }


        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            int count = args.QueryInt("count");
            // Counts outside 1..10 are rejected here, so from this point costCount always equals
            // count.
            if (count <= 0 || count > 10)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int costCount = Math.Min(count, 10);
            // Only a single pull can be free, and only while today's used free draws stay below
            // the role's daily total. The free use is counted at once, and costCount 0 skips all
            // payment below.
            if (count == 1)
            {
                if (role.Daily.RemnantFreeDrawTimes < role.GetTotalDailyRemnantFreeDraw())
                {
                    costCount = 0;
                    role.Daily.RemnantFreeDrawTimes += 1;
                }
            }
            if (costCount > 0)
            {
                // Ruins items pay only when the role holds enough for the whole batch; items and
                // diamonds are never mixed. For example, 9 items held with a 10-pull request falls
                // through to diamonds.
                if (role.GetItemNum((int)ItemIdFixed.RemnantItem) >= costCount)
                {
                    role.CostItem((int)ItemIdFixed.RemnantItem, costCount, /*遗迹抽奖*/"遗迹抽奖", true);
                }
                else
                {
                    // The diamond path has a daily cap. For example, 8 used, 3 requested and a max
                    // of 10 gives 11 > 10, so the request is rejected before diamonds are checked.
                    int used = role.GetDailyRecord((int)ItemIdFixed.RemnantMaxItem);
                    int max = role.GetRemnantMaxDiamondTimes();
                    if (used + costCount > max)
                    {
                        return ResponseUtil.CommonError("Remnant_RemnantPass_NoEnough");
                    }

                    // The batch price is checked before it is spent, so a failed check leaves
                    // nothing consumed.
                    int cost = role.GetRemnantDiamondCost(costCount);
                    if (!role.CheckDiamond(cost))
                    {
                        return ResponseUtil.CommonError("NotEnough_Diamond");
                    }
                    role.UseDiamond(cost, /*遗迹抽奖*/"遗迹抽奖");
                    // On this path costCount equals count, so the daily record grows by the pulls
                    // paid with diamonds.
                    role.AddDailyRecord((int)ItemIdFixed.RemnantMaxItem, count);
                }
            }

            List<DData> rewards;
            // DrawRemnant grants every reward itself; the list it fills is only the reply payload.
            var anyNew = DrawRemnant(role, count, out rewards);

            // 标记抽奖
            role.GiveBonus((int)ItemIdFixed.RemnantScore, count * 10, "遗迹抽奖", 1, 0L);

            // 全局属性记录
            role.Player.AddGlobalAttrRecord(GlobalAttrRequire.RemnantExplore, count);

            // These trackers, and the ones below, all advance by count whether the pulls were free
            // or paid.
            role.AddDailyTaskProg((int)TaskSubType.DailyTask19, count);
            role.AddTaskRecord((int)ItemIdFixed.TaskDrawRuins, count);

            //周常
            role.AddWeeklyTaskProg((int)WeeklyTaskId.WeeklyTaskId2008, count);
            //福利活动：遗迹探险
            role.AddThemeProg((int)ThemeHandlerId.Welfare_12_Ruins, count, 0);

            // This is the same RemnantScore name that CMD_REMNANT_RECEIVEBOX compares with its box
            // thresholds.
            role.DrawInfo.RemnantScore += count;
            Game.EventSystem.Publish(10006, role, count);
            return new DData("bonus", rewards);
        }

        /// <summary>
        /// Pity tests use the counter values read at the start plus 1 + i, not fresh reads. Only
        /// surplus is also reset locally when a red-tier result lands.
        /// </summary>
        private static bool DrawRemnant(Role role, int count, out List<DData> rewards)
        {
            bool anyMessage = false;
            int surplus = role.GetRecord((int)ItemIdFixed.Max_Collection_Draw_Count_Red);
            int lastNeedForClear = role.GetTaskRecord((int)ItemIdFixed.TaskDrawRuins);

            int collection120 = role.GetRecord((int)ItemIdFixed.Max_Collection_Draw_Count_Orange);
            int collection300 = role.GetRecord((int)ItemIdFixed.Max_Collection_Draw_Count_Purple);

            // Each pull raises all three stored pity counters by one, before that pull's branch
            // may reset one of them.
            Func<int, int> addCount = (a) =>
            {
                role.AddRecord((int)ItemIdFixed.Max_Collection_Draw_Count_Red, 1);
                role.AddRecord((int)ItemIdFixed.Max_Collection_Draw_Count_Orange, 1);
                role.AddRecord((int)ItemIdFixed.Max_Collection_Draw_Count_Purple, 1);
                return 0;
            };
            // A copy of owned collection keys taken before any pull, so newness is judged against
            // what the role owned before this request.
            List<string> cIds = new List<string>(role.Collections.Keys);
            rewards = new List<DData>();
            for (int i = 0; i < count; i++)
            {
                BonusInfo bonus = null;
                // 计数增加
                addCount(0);

                // lastNeedForClear grows by one per pull. For example, a task record of 7 with
                // count 3 gives turns 8, 9 and 10, and the third pull opens the 10-turn voucher
                // box.
                int turn = lastNeedForClear + 1;
                if (turn == 10)
                {
                    Dictionary<int, int> boxItems;
                    role.UseBox((int)ItemIdFixed.Lv5_Voucher_10, 1, /*遗迹抽奖*/"遗迹抽奖", out boxItems, 0, false);
                }
                else if (turn == 20)
                {
                    Dictionary<int, int> boxItems;
                    role.UseBox((int)ItemIdFixed.Lv5_Voucher_20, 1, /*遗迹抽奖*/"遗迹抽奖", out boxItems, 0, false);
                }
                else if ((surplus + 1 + i) % 140 == 0)
                {
                    int collection = role.GetRecord((int)ItemIdFixed.Max_Collection_ID);
                    // The last red-or-better collection stored in Max_Collection_ID is passed so
                    // it can be left out of the guaranteed pick.
                    role.GiveBonus(GetAllowancesCollection(role.Player, collection), 1, /*遗迹抽奖*/"遗迹抽奖", 0, 0L);
                    role.SetRecord((int)ItemIdFixed.Max_Collection_Draw_Count_Red, 0);
                    surplus = 0;
                }
                else if ((collection120 + 1 + i) % 50 == 0)
                {
                    List<int> list = CollectionConfigCategory.Instance.GetQualityCollections(3, CollectType.Common);
                    bonus = BonusInfo.Build(list[RandomX.I.Next(list.Count)], 1, 0);
                    role.GiveBonus(bonus, /*遗迹抽奖*/"遗迹抽奖");
                    role.SetRecord((int)ItemIdFixed.Max_Collection_Draw_Count_Orange, 0);
                }
                else if ((collection300 + 1 + i) % 30 == 0)
                {
                    // Same pattern on a 30 cycle using the purple snapshot, with quality 2 common
                    // collections.
                    List<int> list = CollectionConfigCategory.Instance.GetQualityCollections(2, CollectType.Common);
                    bonus = BonusInfo.Build(list[RandomX.I.Next(list.Count)], 1, 0);
                    role.GiveBonus(bonus, /*遗迹抽奖*/"遗迹抽奖");
                    role.SetRecord((int)ItemIdFixed.Max_Collection_Draw_Count_Purple, 0);
                }
                else
                {
                    // DrawCollection only names the pool's box group; the reward comes from the
                    // weighted pick below.
                    bonus = DrawCollection(role.Player);
                    BoxGroupConfig config = BoxConfigCategory.Instance.GetConfig(bonus.ClassId);
                    Dictionary<BoxConfig, int> weights = new Dictionary<BoxConfig, int>();
                    List<BoxConfig> boxItems = config.GetItems();
                    foreach (BoxConfig box in boxItems)
                    {
                        ItemConfig itemConfig = ItemConfigCategory.Instance.Get(box.ClassId);
                        // Box entries with no item config are left out of the pick entirely.
                        if (itemConfig != null)
                        {
                            if ((int)itemConfig.ItemType == (int)ItemType.Collection && itemConfig.Quality.IsQualityGreaterOrEqual(Quality.Red))
                            {
                                int weight = 0;
                                // Red-or-better collections get weights scaled by the pity turn.
                                // Below 70, a base weight of 350 at turn 35 becomes 350/175*35 =
                                // 70. Above 120 it is multiplied by 8, and from 70 to 120 it stays
                                // at the base.
                                int allowanceTurn = surplus + 1 + i;
                                if (allowanceTurn < 70)
                                {
                                    weight = (int)(box.Weight / 175.0f * allowanceTurn);
                                }
                                else if (allowanceTurn > 120)
                                {
                                    weight = box.Weight * 8;
                                }
                                else
                                {
                                    weight = box.Weight;
                                }
                                weights.Add(box, weight);
                            }
                            else
                            {
                                weights.Add(box, box.Weight);
                            }
                        }
                    }
                    BoxConfig boxItem = RandomX.I.Select(weights);
                    bonus = BonusInfo.Build(boxItem.ClassId, boxItem.Amount, 0);
                    role.GiveBonus(bonus, /*遗迹抽奖*/"遗迹抽奖");
                    ItemConfig boxItemConfig = ItemConfigCategory.Instance.Get(boxItem.ClassId);
                    // Rolling a red-or-better collection restarts the local pity count used for
                    // weighting.
                    if ((int)boxItemConfig.ItemType == (int)ItemType.Collection && boxItemConfig.Quality.IsQualityGreaterOrEqual(Quality.Red))
                    {
                        surplus = 0;
                    }
                }
                lastNeedForClear += 1;    //每次执行后增加计数
                role.AddRecord((int)ItemIdFixed.RemnantDrawCount, 1);
                // Each exported entry holds an ID and Num and becomes one reply entry.
                DData items = role.ExportBonus();
                foreach (var ID in items)
                {
                    int itemId = (ID.Value as DData).QueryInt("ID");
                    int itemNum = (ID.Value as DData).QueryInt("Num");
                    bool isOk = ItemConfig.Validate(ItemType.Collection, itemId, itemNum);
                    bool isNew = isOk && !cIds.Contains(itemId.ToString());
                    if (isOk)
                    {
                        role.Player.HornRemnantDraw(itemId);
                        // A valid collection resets the stored pity counter of its tier. A red one
                        // is also remembered as the collection to leave out of the next guarantee.
                        switch (ItemConfigCategory.Instance.GetItemQuality(itemId))
                        {
                            case Quality.Red:
                                role.SetRecord((int)ItemIdFixed.Max_Collection_ID, itemId);
                                role.SetRecord((int)ItemIdFixed.Max_Collection_Draw_Count_Red, 0);
                                break;
                            case Quality.Orange:
                                role.SetRecord((int)ItemIdFixed.Max_Collection_Draw_Count_Orange, 0);
                                break;
                            case Quality.Purple:
                                role.SetRecord((int)ItemIdFixed.Max_Collection_Draw_Count_Purple, 0);
                                break;
                        }
                    }
                    DData bonusInfo = null;
                    // A collection the role already owned is converted to chips; BId and BNum keep
                    // the drawn item for the client.
                    if (isOk && !isNew)
                    {
                        bonusInfo = ConvertToChip(role, itemId, itemNum);
                        bonusInfo.Add("BId", itemId);
                        bonusInfo.Add("BNum", itemNum);
                    }
                    else
                    {            //战纹转普通碎片
                        // Everything else is either routed through ConvertToCommonChip when its
                        // chip type is common, or returned as drawn.
                        ChipType chipType = ItemConfigCategory.Instance.GetChipType(itemId);
                        if (chipType == ChipType.CommonChip)
                        {
                            bonusInfo = ConvertToCommonChip(role, itemId, itemNum);
                        }
                        else
                        {
                            bonusInfo = new DData("Id", itemId, "Num", itemNum);
                        }
                    }

                    // Valid collections of orange quality or higher are also sent to the log
                    // server.
                    if (isOk && ItemConfigCategory.Instance.GetItemQuality(itemId).IsGreaterOrEqual(Quality.Orange))
                    {
                        Api.LogRecord.SendServer("p6", role.Name, itemId, itemNum);
                    }

                    bonusInfo.Add("IsNew", isNew);
                    rewards.Add(bonusInfo);
                }
            }
            return anyMessage;
        }

        /// <summary>
        /// Builds the candidates from the collection entries in the player's pool box. The previous
        /// guaranteed collection is left out only when lastCollection is positive and that entry is
        /// red or better. The pick among the rest is uniform.
        /// </summary>
        private static int GetAllowancesCollection(Player player, int lastCollection)
        {
            List<int> collections = new List<int>();
            int poolId = player.GetCollectionPool();
            RemnantPoolConfig config = RemnantPoolConfigCategory.Instance.Get(poolId);
            BoxGroupConfig boxConfig = BoxConfigCategory.Instance.GetConfig(config.Item);
            List<BoxConfig> boxItems = boxConfig.GetItems();
            foreach (BoxConfig box in boxItems)
            {
                if (ItemConfigCategory.Instance.GetItemType(box.ClassId).Is(ItemType.Collection))
                {
                    if (lastCollection <= 0 || box.ClassId != lastCollection || !CollectionConfigCategory.Instance.Get(box.ClassId).Quality.IsQualityGreaterOrEqual(Quality.Red))
                    {
                        collections.Add(box.ClassId);
                    }
                }
            }
            return collections[RandomX.I.Next(collections.Count)];
        }

        /// <summary>
        /// Returns the pool's box-group id as a one-unit bonus; the caller uses only its ClassId to
        /// look up the box.
        /// </summary>
        private static BonusInfo DrawCollection(Player player)
        {
            int poolId = player.GetCollectionPool();
            RemnantPoolConfig config = RemnantPoolConfigCategory.Instance.Get(poolId);
            return BonusInfo.Build(config.Item, 1, 0);
        }

        private static DData ConvertToChip(Role role, int classId, int amount)
        {
            int quality = (int)ItemConfigCategory.Instance.GetItemQuality(classId);
            // The piece count is amount times the ArtifactPiece entry for the item's quality. For
            // example, an entry of 5 and amount 1 gives 5 pieces of the item's piece id.
            amount *= CommonConfig.ArtifactPiece[quality];
            CollectionEns item = role.Collections.Get(classId);
            CollectionConfig config = CollectionConfigCategory.Instance.Get(classId);
            CollectionGrowConfig growConfig = CollectionGrowConfigCategory.Instance.Get(quality);
            classId = ItemHelper.GetPieceId(classId);
            return new DData("Id", classId, "Num", amount);
        }

        private static DData ConvertToCommonChip(Role role, int classId, int amount)
        {
            // The reply keeps the original id and amount under Id and Num.
            DData bonusInfo = new DData();
            int itemId = ItemHelper.GetPieceItemId(classId);
            bonusInfo.Add("Id", classId);
            bonusInfo.Add("Num", amount);
            return bonusInfo;
        }
    }
}
