/*
 * Carries out item-related GM commands for one player. It picks a branch by the "type" string in
 * the arguments and answers with success, including for a type it does not recognize. Item
 * payloads arrive as lists of records with "id" and "count". The "clear" branch removes them and
 * the "get" branch grants them through the player's bonus path. The collection branches walk
 * either the player's owned collections or the whole collection config table, activating entries,
 * raising stars or unlocking them, and applying the side effects normal play records such as
 * diamonds, collect value and global attribute records.
 */
namespace ETHotfix
{
    using System;
    using System.Collections.Generic;
    using ETModel;

    /// <summary>
    /// 道具/英雄/gm
    /// </summary>
    public class item_oper : IGMCommand
    {
        /// <summary>
        /// Every branch returns the same success task, so the result carries no outcome for the
        /// branch that ran.
        /// </summary>
        public override ETTask<DData> Handle(Player player, DData args)
        {
            string type = args.QueryString("type");
            switch (type)
            {
                case "clear":
                    {
                        // A non-empty "items" list removes only the listed classes. A missing or
                        // empty list falls back to the full wipe of items and unlocked equipment.
                        var items = args.QueryDataList("items");
                        if (items != null && items.Count > 0)
                        {
                            ClearItems(player, items);
                        }
                        else
                        {
                            ClearItems(player);
                        }
                    }
                    break;
                case "get":
                    {
                        var items = args.QueryDataList("items");
                        BonusItem(player, items);
                    }
                    break;
                case "artifact_active":
                    ActiveCollection(player);
                    break;
                case "artifact_full":
                    // Coroutine starts the async star-up without awaiting it, so the success
                    // response can go out while stars are still being applied.
                    FullCollection(player).Coroutine();
                    break;
                case "artifact_all":
                    BonusAllCollection(player);
                    break;
                case "voucher":
                    player.Role.AddVoucher(args.QueryInt("num"), "GM", 0);
                    break;
                case "fakemoney":
                    player.Role.AddFakeMoney(args.QueryInt("num"), "GM", 0);
                    break;
                case "trialRemains":
                    player.Role.Trial.GetRemains(args.QueryInt("id"));
                    break;
                case "refreshallshop":
                    foreach (PlayShop item in player.Role.Shops.Values)
                    {
                        item.RefreshShopGood();
                    }
                    break;
                case "get_emblem":
                    //一键满足升级要求
                    foreach (var config in EmblemSkillConfigCategory.Instance.Values)
                    {
                        // For every emblem skill config, four new emblem entities of class 1450
                        // with num 1 are created, passing i from 1 to 4 as the third argument of
                        // AddSkill. The number created is four times the number of configs.
                        for (int i = 1; i <= 4; i++)
                        {
                            // Each entity gets a fresh key made by passing a generated id through
                            // RadixHelper.UID, and the cast expects New to return an EmblemEns.
                            var ens = player.Role.Emblems.New(RadixHelper.UID(IdGenerater.GenerateId()), new DData("ClassId", 1450, "num", 1)) as EmblemEns;
                            ens.AddSkill(0, config.Id, i);
                        }
                    }
                    break;
            }
            return ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Full wipe: every item is cleared, then each equipment entity is removed unless it is
        /// locked, so locked pieces survive.
        /// </summary>
        private void ClearItems(Player player)
        {
            player.Role.Items.Clear();
            // The keys are copied into a list first so that removals do not change the collection
            // while it is being walked.
            List<string> unLockEquipLists = new List<string>(player.Role.Equips.Keys);
            for (int i = 0; i < unLockEquipLists.Count; i++)
            {
                EquipEns equipEns = player.Role.Equips.Query<EquipEns>(unLockEquipLists[i]);
                if (!equipEns.Lock)
                {
                    // Removal goes by the entity's Index rather than by the key read from the
                    // list.
                    player.Role.Equips.Remove(equipEns.Index);
                }
            }
        }

        /// <summary>
        /// Targeted clear. Ordinary items are charged through CostItem with the requested count and
        /// its last flag set to true. For artifact-type classes the count is ignored and every
        /// unlocked equipment entity of that class is removed instead.
        /// </summary>
        private void ClearItems(Player player, List<DData> items)
        {
            foreach (var item in items)
            {
                int classId = item.QueryInt("id");
                int count = item.QueryInt("count");

                ItemType type = ItemConfigCategory.Instance.GetItemType(classId);
                if (type.Is(ItemType.ArtifactEns))
                {
                    //收藏品需要单独处理
                    var groupIndexs = Pools.GetList<string>();

                    foreach (EquipEns item1 in player.Equips.Values)
                    {
                        if (item1.Lock == false && item1.ClassId == classId )
                        {
                            groupIndexs.Add(item1.Index);
                        }
                    }

                    foreach (var item1 in groupIndexs)
                    {
                        player.Equips.Remove(item1);
                    }

                    // continue skips CostItem, so an artifact class is not also charged as a plain
                    // item.
                    continue;
                }

                player.CostItem(classId, count, "GM", true);
            }
        }

        private void BonusItem(Player player, IList<DData> items)
        {
            // The hero bag limit is read once before the loop, while the current hero count is
            // read again for every unit entry.
            var limit = player.GetHeroBagLimit();
            foreach (var item in items)
            {
                int classId = item.QueryInt("id");
                int count = item.QueryInt("count");
                // A class found in the unit config is skipped silently once the hero count has
                // reached the limit. Other classes are not held back by it.
                if (UnitConfigCategory.Instance.Contains(classId))
                {
                    if (player.UnitContainer.GetHerosCount() >= limit)
                    {
                        continue;
                    }
                }
                
                // Classes 1001 and 1002 keep their count, since the minimum with int.MaxValue
                // returns count itself. Every other class is capped at 99999, so 150000 becomes
                // 99999. Only an upper bound is applied, and zero or negative counts pass through
                // unchanged.
                if (classId == 1001 || classId == 1002)
                {
                    count = Math.Min(int.MaxValue, count);
                }
                else
                {
                    count = Math.Min(99999, count);
                }
                player.GiveBonus(classId, count, "GM", 0);
            }
        }

        /// <summary>
        /// Activates each owned collection that is not yet active and has both a collection config
        /// and a grow config for its quality. An entry missing either config is skipped without
        /// error.
        /// </summary>
        private void ActiveCollection(Player player)
        {
            //激活未激活的收藏品
            foreach (CollectionEns artifact in player.Role.Collections.Values)
            {
                var config = CollectionConfigCategory.Instance.Get(artifact.ID);
                if (config == null)
                {
                    continue;
                }

                if (artifact.IsActive)
                {
                    continue;
                }

                int quality = config.Quality;
                var growConfig = CollectionGrowConfigCategory.Instance.Get(quality);
                if (growConfig == null)
                {
                    continue;
                }

                artifact.SetActive();
                player.UpgradeCollection(artifact, CollectionUpgrade.Active);
                int diamond = 0;
                // The diamond reward is read by quality only when that index is inside the reward
                // array. With 5 entries, quality 4 reads the last one and quality 5 yields 0.
                // AddDiamond is still called when the reward is 0.
                if (CommonConfig.ArtifactActiveReward.Length > config.Quality)
                {
                    diamond = CommonConfig.ArtifactActiveReward[config.Quality];
                }
                player.AddDiamond(diamond, "收藏品激活", 1);
                // AddCollectValue is started without being awaited, so the remaining steps of this
                // iteration run before it completes.
                player.Role.AddCollectValue(growConfig.AddCollect).Coroutine();
                // The global attribute key is offset from Collection_Quality1 by quality minus
                // one: quality 1 maps to Collection_Quality1, and quality 3 maps to the key two
                // after it.
                player.AddGlobalAttrRecord(GlobalAttrRequire.Collection_Quality1 + quality - 1,1);
                LogUtil.ArtifactActive(player, artifact);
            }
        }

        /// <summary>
        /// Raises each owned collection to its grow config's MaxStar. With MaxStar 5 and Star 2,
        /// star is 3, so AddStar(3) runs once while the upgrade record and collect value are
        /// applied three times.
        /// </summary>
        private async ETTask FullCollection(Player player)
        {
            //所有收藏品升级满星
            foreach (CollectionEns artifact in player.Role.Collections.Values)
            {
                var config = CollectionConfigCategory.Instance.Get(artifact.ID);
                var growConfig = CollectionGrowConfigCategory.Instance.Get(config.Quality);
                int star = growConfig.MaxStar - artifact.Star;
                if (star > 0)
                {
                    artifact.AddStar(star);
                    for (int i = 0; i < star; i++)
                    {
                        player.UpgradeCollection(artifact, CollectionUpgrade.StarUp);
                        // Each collect value increase is awaited before the next, so the
                        // increments happen one at a time.
                        await player.Role.AddCollectValue(growConfig.StarCollect);
                    }
                }
            }
        }

        // 解锁当前所有收藏品，不包含重复的五个
        private void BonusAllCollection(Player player)
        {
            // 获取所有的收藏品
            var values = CollectionConfigCategory.Instance.Values;
            // 收藏品全解锁需要逆向回去+顺面解锁一份。如果全部手机了，会出现尴尬情况
            bool ContainAll = true;
            // 解锁当前没有的收藏品
            foreach (var item in values)
            {
                // First pass: grants each configured collection the player lacks, skipping those
                // HideInReview reports for this player. ContainAll stays true only when nothing
                // was granted.
                if (player.Role.Collections.Contains(item.Id)) continue;
                if (CollageHelper.Instance.HideInReview(player, item.Id)) continue;
                player.AddCollection(item.Id, "GM", 1);
                ContainAll = false;
            }

            // The second pass runs only when the first granted nothing. Each owned collection id
            // receives 5 more through GiveBonus, followed by fixed grants of 200 for classes 1406
            // to 1410.
            if (ContainAll)
            {
                // 收藏品全解锁需要逆向回去+顺面解锁一份。如果全部手机了，会出现尴尬情况
                foreach (var item in values)
                {
                    if (!player.Role.Collections.Contains(item.Id)) continue;
                    player.GiveBonus(item.Id, 5, "GM");// 在给回去
                }

                player.GiveBonus(1406, 200, "GM");
                player.GiveBonus(1407, 200, "GM");
                player.GiveBonus(1408, 200, "GM");
                player.GiveBonus(1409, 200, "GM");
                player.GiveBonus(1410, 200, "GM");
            }
            


        }
    }
}
