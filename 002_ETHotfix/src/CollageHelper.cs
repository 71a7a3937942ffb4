/*
 * Server-side rules for collections (收藏品). The Check* methods validate a request and return an
 * error key string or null. The CMD_* RPC handlers run those checks first, then spend items, gold
 * or diamonds, change the collection's star, level or active state, and queue client
 * notifications. Star costs come from CollectionGrowConfig by quality, and level costs come from
 * CollectionLevelConfig groups by quality. The handlers re-read the collection after the check and
 * rely on the check having proved it exists. The stele handlers activate and reset map nodes keyed
 * by GetNodeKey, and a reset refunds each node's cost.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 收藏品系统外部函数
    /// </summary>
    [HideInHierarchy]
    public class CollageHelper : SingleComponent<CollageHelper>
    {
        /// <summary> 收藏品升级所需收藏点</summary>
        public int GetUnbanCondition(CollectionGrowConfig config, int level)
        {
            // The column read is one past the given value, so it is the cost of reaching the next
            // step. For example, star 2 reads "Condition_3".
            return config.QueryInt($"Condition_{level + 1}");
        }

        /// <summary> 是否隐藏 </summary>
        public bool HideInReview(Player player, int id)
        {
            // Forwards the player's IsInReviewHide flag, so the int overload holds the whole rule.
            return HideInReview(id, player.IsInReviewHide);
        }

        public bool HideInReview(int id, bool isReview)
        {
            // Outside review mode no item is hidden.
            if (!isReview)
            {
                return false;
            }

            ItemConfig itemConfig = ItemConfigCategory.Instance.Get(id);
            if (itemConfig == null)
            {
                // Ids with no item config are never hidden.
                return false;
            }
            //对碎片需要特殊处理
            if ((int)itemConfig.ItemType == (int)ItemType.Debris && itemConfig.ChildType == (int)DebrisType.Collect)
            {
                //转为通常收藏品
                id = ItemHelper.GetPieceItemId(id);
                // The collection-type debris id has been mapped to its collection item id, and the
                // lookup is repeated so the checks below judge the collection itself. If the
                // mapped id has no config, the result is false.
                itemConfig = ItemConfigCategory.Instance.Get(id);
            }

            if (itemConfig != null)
            {
                // Only Collect-type items can be hidden. Every other type reaches the final false.
                if ((int)itemConfig.ItemType == (int)ItemType.Collect)
                {
                    CollectionConfig cfg = CollectionConfigCategory.Instance.Get(id);
                    if (cfg != null && cfg.ReviewReplace > 0) //只有配置了ReviewReplace，才会屏蔽。否则一律不屏蔽
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary> 碎片合成所需碎片</summary>
        public int GetComposeChipNum(int quality)
        {
            CollectionGrowConfig config = CollectionGrowConfigCategory.Instance.Get(quality);
            // A quality with no grow row yields 0 chips, and CMD_COLLECTION_COMPOUND uses that
            // count as its cost.
            return config?.ComposeChip ?? 0;
        }

        /// <summary> 升星所需碎片</summary>
        public int GetComposeStarUpNum(int quality, int star)
        {
            CollectionGrowConfig config = CollectionGrowConfigCategory.Instance.Get(quality);
            // The current star is passed, so the result is the piece count for the next star.
            return GetUnbanCondition(config, star);
        }

        /// <summary>
        /// 检查收藏品加成是否可领取
        /// </summary>
        public string CheckCollectAttr(Player player, int id)
        {
            // The claimed check comes first, so an already claimed bonus reports Actived even when
            // the value would also fall short.
            if (player.Profile.IsCollectAttrBonus(id))
            {
                return "Collection_Attr_Actived";
            }

            CollectValueAttrConfig cfg = CollectValueAttrConfigCategory.Instance.Get(id) as CollectValueAttrConfig;
            // Compares the player's accumulated CollectValue with the bonus threshold Cond. For
            // example, Cond 500 with a value of 480 gives NoEnough.
            if (player.Profile.CollectValue < cfg.Cond)
            {
                return "Collection_CollectValue_NoEnough";
            }

            return null;
        }

        /// <summary>
        /// 检测收藏品是否可激活
        /// </summary>
        public string CheckCollectionActive(Player player, int collectionId)
        {
            // ValidCollection proves that both the config and the owned entry exist, and only then
            // is the collection dereferenced below.
            string error = ValidCollection(player, collectionId);
            if (error != null)
            {
                return error;
            }

            CollectionEns collection = player.Role.Collections.Get(collectionId);
            // Only an owned collection that is not yet active passes.
            if (collection.IsActive)
            {
                return "Collection_Actived";
            }

            return null;
        }

        /// <summary>
        /// 检测收藏品是否升星
        /// </summary>
        public string CheckCollectionStarUp(Player player, int collectionId, bool isTip = false)
        {
            string error = ValidCollection(player, collectionId);
            if (error != null)
            {
                return error;
            }

            CollectionEns collection = player.Role.Collections.Get(collectionId);
            if (!collection.IsActive)
            {
                return "Collection_InActive";
            }
            CollectionConfig config = CollectionConfigCategory.Instance.Get(collectionId);

            // The grow row is chosen by the quality in the collection's own config.
            CollectionGrowConfig growCfg = CollectionGrowConfigCategory.Instance.Get(config.Quality);
            if (growCfg == null)
            {
                return "Data_Error";
            }
            // For example, MaxStar 5 and star 5 gives Collection_Max_Star, while star 4 goes on to
            // the cost check.
            if (collection.Star >= growCfg.MaxStar)
            {
                return "Collection_Max_Star";
            }
            // Cost in pieces for moving from the current star to the next one.
            int num = GetUnbanCondition(growCfg, collection.Star);

            //碎片
            int debris = 0;
            debris = debris = ItemHelper.GetPieceId(collection.ID);
            bool isEnough = true;
            long hasNum = player.GetItemNum(debris);
            // Affordability is checked against the collection's piece item, not the collection
            // item.
            if (!player.Role.CheckCost(debris, num))
            {
                isEnough = false;
            }

            if (!isEnough)
            {
                return "Collection_Star_NoMat";
            }

            return null;
        }

        /// <summary>
        /// 检测收藏品是否升级
        /// </summary>
        public string CheckCollectionUpgrade(Player player, int collectionId, bool isTip = false)
        {
            string error = ValidCollection(player, collectionId);
            if (error != null)
            {
                return error;
            }

            CollectionEns collection = player.Role.Collections.Get(collectionId);
            if (!collection.IsActive)
            {
                return "Collection_InActive";
            }
            // Level rows are grouped by the collection's quality.
            CollectionLevelGroupConfig groupCfg = CollectionLevelConfigCategory.Instance.GetGroupConfig(collection.GetQuality());
            if (groupCfg == null)
            {
                return "Data_Error";
            }
            CollectionLevelConfig starCfg = groupCfg.GetConfigByStar(collection.Star);
            // The per-star row's cap is used first, and the group cap applies when no row exists
            // for this star. For example, if the star-2 row caps at 40 and the level is 40, the
            // collection is blocked.
            int maxLevel = starCfg?.MaxLevel ?? groupCfg.MaxLevel;
            if (collection.Level >= maxLevel)
            {
                CollectionConfig config = CollectionConfigCategory.Instance.Get(collection.ID);
                // At the cap, a collection already at its max star gets Max_Level, and otherwise
                // gets Limit_Level, meaning a star-up raises the cap.
                if (collection.Star >= config.GetMaxStar())
                {
                    return "Collection_Max_Level";
                }
                else
                {
                    return "Collection_Limit_Level";
                }
            }

            // The row for the current level supplies the gold and item cost of the next level.
            CollectionLevelConfig cfg = groupCfg.GetConfigByLevel(collection.Level);
            if (cfg == null)
            {
                return "Data_Error";
            }

            // Gold is checked before materials, so a shortage of both reports NotEnough_Gold.
            if (!player.CheckGold(cfg.GetCostGold(collection.Level)))
            {
                return "NotEnough_Gold";
            }

            //材料
            var (id, num) = cfg.GetCostItem(collection.Level);

            if (!player.CheckCost(id, num))
            {
                return "Collection_Level_NoMat";
            }
            return null;
        }

        /// <summary>
        /// 收藏品是否存在
        /// </summary>
        public string ValidCollection(Player player, int collectionId)
        {
            CollectionEns collection = player.Role.Collections.Get(collectionId);
            CollectionConfig config = CollectionConfigCategory.Instance.Get(collectionId);
            // Fails when the id is not configured or when the player does not own that collection.
            if (config == null || collection == null)
            {
                return "Data_Error";
            }

            return null;
        }

        /// <summary>
        /// 神碑结点key
        /// </summary>
        public static int GetNodeKey(int map, UnityEngine.Vector2Int coordinate)
        {
            // Packs map, x and y into one int. For example, map 3 at (4,7) gives 30407. Keys stay
            // distinct only while x and y are within 0–99.
            return map * 10000 + coordinate.x * 100 + coordinate.y;
        }

        public async ETTask TryUnlockCollectionSyetem(Player player, int unlockKind)
        {
            // Only RedNote and StarRestore have a case here. Any other kind passes through the
            // switch with no effect.
            switch (unlockKind)
            {
                case (int)SystemUnlock.RedNote:
                case (int)SystemUnlock.StarRestore:
                    {
                        UnlockConfig config = UnlockHelper.Instance.GetConfig(unlockKind, true);
                        // Unlocks when the CollectWishGet record, read with the unlock config's
                        // UnlockValue as its second argument, is at least 1.
                        if (player.Role.GetRecord((int)Record.CollectWishGet, config.UnlockValue) >= 1)
                        {
                            await player.UnlockSystem(unlockKind, false);
                        }
                        break;
                    }
            }
        }

        #region RPC接口
        /// <summary>
        /// 客户端合成，一步到位
        /// </summary>
        public DData CMD_COLLECTION_COMPOUND(Player player, DData args)
        {
            int id = args.QueryInt("id");
            CollectionEns collection = player.Role.Collections.Get(id);
            CollectionConfig config = CollectionConfigCategory.Instance.Get(id);
            // Compounding is allowed only for a configured collection the player does not yet own.
            if (config == null || collection != null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            //碎片
            int debris = ItemHelper.GetPieceId(config.Id);
            // The chip count depends only on quality, through GetComposeChipNum.
            int num = SingleComponent<CollageHelper>.Instance.GetComposeChipNum(config.Quality);
            if (!player.Role.CheckCost(debris, num))
            {
                return ResponseUtil.CommonError("Collection_CantCompound");
            }

            // Pieces are deducted before the collection is granted, and CheckCost above guarantees
            // the deduction is covered.
            player.CostItem(debris, num, "收藏品合成");

            //获得收藏品
            player.GiveBonus(id, 1, "收藏品合成", 1, 0L);
            player.AddExtraMessage((int)NotifyType.Collection, config.Id);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 客户端收藏品激活
        /// </summary>
        public async ETTask<DData> CMD_COLLECTION_ACTIVE(Player player, DData args)
        {
            DData resDb = new DData();

            int id = args.QueryInt("id");

            // The check guarantees an owned, inactive collection, so collection below is not null.
            string error = SingleComponent<CollageHelper>.Instance.CheckCollectionActive(player, id);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            //收藏品
            CollectionEns collection = player.Role.Collections.Get(id);
            CollectionConfig config = CollectionConfigCategory.Instance.Get(id);
            CollectionGrowConfig growConfig = CollectionGrowConfigCategory.Instance.Get(config.Quality);
            // The grow row is validated before any state change, so a missing row leaves the
            // collection untouched.
            if (growConfig == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            //激活
            collection.SetActive();

            //升星
            player.UpgradeCollection(collection, CollectionUpgrade.Active);

            //激活赠送钻石
            int diamond = 0;
            // Diamonds are indexed by quality. A quality at or past the array length gives 0, and
            // AddDiamond is still called with that 0.
            if (CommonConfig.ArtifactActiveReward.Length > config.Quality)
            {
                diamond = CommonConfig.ArtifactActiveReward[config.Quality];
            }
            player.AddDiamond(diamond, "收藏品激活", 1);

            //战力
            await player.Role.AddCollectValue(growConfig.AddCollect);

            // Offsets the record id by quality relative to Purple. Purple uses CollectActiveTimes
            // itself, and the next quality value uses CollectActiveTimes + 1.
            player.AddGlobalAttrRecord(GlobalAttrRequire.CollectActiveTimes + (config.Quality - (int)Quality.Purple), 1);
            player.Role.CultivateData.RefreshCollectAttr(collection);


            //消息
            player.AddExtraMessage((int)NotifyType.ItemUpdate, (int)NotifyType.ItemUpdate);
            LogUtil.ArtifactActive(player, collection);

            //消息
            player.AddExtraMessage((int)NotifyType.Collection, collection.ID);
            // Success is an empty DData, not ResponseUtil.Success.
            return resDb;
        }

        /// <summary>
        /// 收藏品升星
        /// </summary>
        public async ETTask<DData> CMD_COLLECTION_STAR(Player player, DData args)
        {
            DData result = new DData();
            int id = args.QueryInt("id");
            // The check guarantees the collection is active, below its max star and affordable.
            string error = SingleComponent<CollageHelper>.Instance.CheckCollectionStarUp(player, id, false);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            //收藏品
            CollectionEns collection = player.Role.Collections.Get(id);
            CollectionConfig config = CollectionConfigCategory.Instance.Get(id);
            CollectionGrowConfig growConfig = CollectionGrowConfigCategory.Instance.Get(config.Quality);
            //扣除碎片
            int num = SingleComponent<CollageHelper>.Instance.GetUnbanCondition(growConfig, collection.Star);
            //碎片
            int debris = ItemHelper.GetPieceId(collection.ID);
            // The cost was computed from the star before AddStar, so it is the price of the star
            // being reached. It must stay ahead of the increment.
            player.CostItem(debris, num, "收藏品升星");

            // The star rises before UpgradeCollection and the collect-value gain, so those steps
            // see the new star.
            collection.AddStar(1);
            //升星
            player.UpgradeCollection(collection, CollectionUpgrade.StarUp);

            //战力
            await player.Role.AddCollectValue(growConfig.StarCollect);

            //解锁系统
            if (!player.IsUnlock((int)SystemUnlock.RedLapisNumber))
            {
                // Each unlock is tried only while still locked, and the star-up's collect value
                // has already been added before these run.
                await TryUnlockCollectionSyetem(player, (int)SystemUnlock.RedLapisNumber);
            }
            if (!player.IsUnlock((int)SystemUnlock.StarRestore))
            {
                await TryUnlockCollectionSyetem(player, (int)SystemUnlock.StarRestore);
            }
            if (!player.IsUnlock((int)SystemUnlock.RedNote))
            {
                await TryUnlockCollectionSyetem(player, (int)SystemUnlock.RedNote);
            }
            // Attributes are rebuilt after the star and value changes so they reflect the new
            // star.
            player.Role.CultivateData.RefreshCollectAttr(collection);
            //消息
            player.AddExtraMessage((int)NotifyType.ItemUpdate, (int)NotifyType.ItemUpdate);
            player.AddExtraMessage((int)NotifyType.Collection, collection.ID);
            LogUtil.ArtifactStarUp(player, collection, growConfig.StarCollect);
            return result;
        }

        /// <summary>
        /// 收藏品升级
        /// </summary>
        public async ETTask<DData> CMD_COLLECTION_UPGRADE(Player player, DData args)
        {
            int id = args.QueryInt("id");
            // The check guarantees the collection is active, below its level cap, and covered in
            // gold and materials.
            string error = SingleComponent<CollageHelper>.Instance.CheckCollectionUpgrade(player, id, false);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            //收藏品
            CollectionEns collection = player.Role.Collections.Get(id);
            // Re-reads the same group and row the check validated, so neither is null here.
            CollectionLevelGroupConfig groupCfg = CollectionLevelConfigCategory.Instance.GetGroupConfig(collection.GetQuality());
            CollectionLevelConfig cfg = groupCfg.GetConfigByLevel(collection.Level);

            //消耗
            var (itemID, num) = cfg.GetCostItem(collection.Level);
            // Gold and item costs are taken at the current level, so both charges must happen
            // before Level is incremented.
            player.UseGold(cfg.GetCostGold(collection.Level), "收藏品升级");
            player.CostItem(itemID, num, "收藏品升级");

            //升级
            collection.Level += 1;

            player.Role.CultivateData.RefreshCollectAttr(collection);
            //消息
            player.AddExtraMessage((int)NotifyType.ItemUpdate, (int)NotifyType.ItemUpdate);
            player.AddExtraMessage((int)NotifyType.Collection, collection.ID);

            // Records the new level as a task maximum, after the increment.
            player.Role.SetTaskMaxRecord((int)Record.CollectUpgrade, collection.Level);
            
            DData data = await ResponseUtil.SuccessTask();

            return data;
        }

        /// <summary>
        /// 收藏品技能栏交换
        /// </summary>
        public async ETTask<DData> CMD_COLLECTION_SWAPSKILL(Player player, DData args)
        {
            int reqSkillID = args.QueryInt("skill");
            int reqSlotID = args.QueryInt("slot");
            int teamType = args.QueryInt("teamType");

            // A requested slot above the unlocked slot count is rejected. A slot equal to the
            // count passes.
            int slot = player.GetCollectUnlockSlot();
            if (slot < reqSlotID)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // Reads both sides before writing. For example, skill A in slot 1 and skill B in slot
            // 2, with B requested into slot 1, ends with B in slot 1 and A in slot 2.
            int curskillID = player.GetCollectionSkill(reqSlotID, teamType);
            int curSlotID = player.GetCollectionSkillSlot(reqSkillID, teamType);

            player.SetCollectionSkill(reqSlotID, reqSkillID, teamType);//设置对应栏位技能
            player.SetCollectionSkill(curSlotID, curskillID, teamType);//设置另外栏位技能

            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// 收藏品技能栏配置
        /// </summary>
        public async ETTask<DData> CMD_COLLECTION_CONFIGSKILL(Player player, DData args)
        {
            int reqSkillID = args.QueryInt("skill");
            // A missing slot defaults to -1, which means the first free slot is chosen.
            int reqSlotID = args.QueryInt("slot", -1);
            int teamType = args.QueryInt("teamType");

            if (reqSlotID < 0)
            {
                reqSlotID = player.GetCollectionFreeSlot(teamType);
            }
            // Still negative means no free slot was found.
            if (reqSlotID < 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // The player-side check may reject the pairing, and its error key is returned as-is.
            string checkStr = player.CheckSetCollectionSkill(reqSlotID, reqSkillID, teamType);
            if (checkStr != null)
            {
                return ResponseUtil.CommonError(checkStr);
            }

            // Clears any slot already holding this skill before assigning it, so the skill is not
            // left in two slots.
            int needClearSlot = player.GetCollectionSkillSlot(reqSkillID, teamType);
            if (needClearSlot >= 0)
            {
                player.SetCollectionSkill(needClearSlot, 0, teamType);
            }

            player.SetCollectionSkill(reqSlotID, reqSkillID, teamType);

            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// 客户端收藏品技能栏卸下
        /// </summary>
        public async ETTask<DData> CMD_COLLECTION_TAKEOFFSKILL(Player player, DData args)
        {
            int id = args.QueryInt("slot");
            int teamType = args.QueryInt("teamType");

            int slot = player.GetCollectUnlockSlot();
            // Same upper bound as the swap handler. Unequipping writes skill id 0 into the slot.
            if (slot < id)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            player.SetCollectionSkill(id, 0, teamType);
            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// 客户端收藏品技能栏领取特性加成
        /// </summary>
        public async ETTask<DData> CMD_COLLECTION_ATTR(Player player, DData args)
        {
            int id = args.QueryInt("id");
            // Rejects an already claimed bonus or an insufficient collect value before anything is
            // written.
            string checkStr = SingleComponent<CollageHelper>.Instance.CheckCollectAttr(player, id);
            if (checkStr != null)
            {
                return ResponseUtil.CommonError(checkStr);
            }
            player.Profile.SetCollectAttrBonus(id, true);

            // The claimed flag is set first, so the attribute rebuild includes the new bonus.
            player.Role.CultivateData.RefreshCollectValueAttr();
            player.AddExtraMessage((int)NotifyType.ItemUpdate, (int)NotifyType.ItemUpdate);
            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// 客户端收藏品卡池切换
        /// </summary>
        public async ETTask<DData> CMD_COLLECTION_CHANGEPOOL(Player player, DData args)
        {
            // The first change is free until the FreeChangeArtifagePool record is set.
            bool isFree = !player.HasRecord((int)Record.FreeChangeArtifagePool);
            Activity activity = player.Role.GetActivity((int)ActivityId.ShopChestFeature);
            if (activity != null && activity.IsOpening())
            {
                FeatureCardConfig lifeCfg = FeatureCardConfigCategory.Instance.Get(4);
                // While the ShopChestFeature activity is open and the role is within this card's
                // deadline, every change is free.
                if (player.Role.IsInFeatureCard(lifeCfg.DeadLine, DateMgr.Game.Now)) //生命卡
                {
                    isFree = true;
                }
            }
            // The 200-diamond cost is only checked here. The charge happens after the id is
            // validated, so a bad id costs nothing.
            if (!isFree && !player.Role.CheckCost((int)MatConsume.Diamond, 200))
            {
                return ResponseUtil.CommonError("NotEnough_Item");
            }
            int id = args.QueryInt("id");
            CollectionGroupConfig config = CollectionGroupConfigCategory.Instance.Get(id);
            if(config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            //免费　
            if (isFree)
            {
                // A free change sets the record even when it was free through the card, so later
                // changes cost diamonds once the card no longer applies.
                player.SetRecord((int)Record.FreeChangeArtifagePool, true);
            }
            else
            {
                player.UseDiamond(200, "收藏品切换");
            }
            
            //存储信息给客户端
            player.Profile.SetInt("cp", id);

            // The chosen pool id is saved under profile key "cp" for the client.
            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// 客户端收藏品分解
        /// </summary>
        public async ETTask<DData> CMD_COLLECTION_DECOMPOSE(Player player, DData args)
        {
            // args maps collection id keys to the number of pieces to break down, and an empty or
            // null request is rejected.
            if ((args?.Count ?? 0) <= 0)
            {
                return ResponseUtil.CommonError("Decompose_NotSelected");
            }

            foreach (var arg in args)
            {
                //收藏品
                int id = Convert.ToInt32(arg.Key);
                int num = args.QueryInt(arg.Key);
                CollectionConfig cfg = CollectionConfigCategory.Instance.Get(id);
                // Unknown ids and non-positive counts are skipped, and the remaining entries are
                // still processed.
                if (cfg == null || num <= 0)
                {
                    continue;
                }

                int debris = ItemHelper.GetPieceId(cfg.Id);
                // An entry the player cannot afford is skipped silently, and the other entries
                // still go through.
                if (player.Role.CheckCost(debris, num))
                {
                    // The reward scales with the count. For example, DItemNum 5 with 3 pieces
                    // grants 15 of DItem.
                    player.CostItem(debris, num, "收藏品分解");

                    //收藏品
                    player.GiveBonus(cfg.DItem, cfg.DItemNum * num, "收藏品分解", 0, 0L);
                }
            }
            // Returns success even if every entry was skipped.
            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// 客户端收藏品节点激活
        /// </summary>
        public async ETTask<DData> CMD_COLLECTION_STELE_ACTIVE(Player player, DData args)
        {
            int id = args.QueryInt("id");
            // CollectionStele validates the node before the cost is charged below.
            string checkError = player.CollectionStele.CheckNodeActive(id);
            if (checkError != null)
            {
                return ResponseUtil.CommonError(checkError);
            }
            // The map config gives the node's type, and the type's node config holds its
            // activation cost.
            int type = CollectionSteleMapConfigCategory.Instance.GetMapNodeType(id);
            CollectionSteleNodeConfig sc = CollectionSteleNodeConfigCategory.Instance.Get(type);

            player.CostItem(sc.CostItem, sc.CostNum, "收藏品节点激活");
            player.CollectionStele.SetNode(id, true);
            int map = CollectionSteleExtension.GetMap(id);
            player.Role.CultivateData.RefreshCollectSteleMapAttr(map);
            // Activating a node on the highest reached map tries to unlock the next map.
            if (map >= player.CollectionStele.MaxMap)
            {
                player.CollectionStele.TryUnclokMap();
            }
            player.AddExtraMessage((int)NotifyType.ItemUpdate, (int)NotifyType.CollectStele);

            TA.LogCollectionSteleActive(player.Role, map, type);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 客户端收藏品节点重置
        /// </summary>
        public async ETTask<DData> CMD_COLLECTION_STELE_RESET(Player player, DData args)
        {
            int id = args.QueryInt("id");
            string checkError = player.CollectionStele.CheckMapReset(id);
            if (checkError != null)
            {
                return ResponseUtil.CommonError(checkError);
            }
            var reward = new Dictionary<int, int>();
            // Walks every map from the chosen one up to MaxMap inclusive, deactivating active
            // nodes and summing their costs. For example, two active nodes costing 10 of item X
            // each give reward[X] = 20.
            for (var i = id; i <= player.CollectionStele.MaxMap; ++i)
            {
                var mapConfig = CollectionSteleMapConfigCategory.Instance.GetMapInfo(i);
                foreach (var node in mapConfig.Nodes.Values)
                {
                    // Builds the same key format used when the nodes were activated.
                    var nodeId = GetNodeKey(i, node.Coordinate());
                    if (player.CollectionStele.IsNodeActive(nodeId))
                    {
                        var cfg = CollectionSteleNodeConfigCategory.Instance.Get(node.Type);
                        reward.AddValue(cfg.CostItem, cfg.CostNum);
                        player.CollectionStele.SetNode(nodeId, false);
                    }
                }
                // Each map's attributes are rebuilt after its nodes are cleared.
                player.Role.CultivateData.RefreshCollectSteleMapAttr(i);
            }
            // Resetting below the highest map lowers MaxMap to the reset map, which locks the maps
            // above it again.
            if (id < player.CollectionStele.MaxMap)
            {
                for (int i = id; i <= player.CollectionStele.MaxMap; ++i)
                {
                    player.Role.CultivateData.RefreshCollectSteleMapAttr(i);
                }
                player.CollectionStele.MaxMap = id;
            }
            // RestTimes is set 3600 ahead of DateMgr.Game.Now.
            player.CollectionStele.RestTimes = DateMgr.Game.Now + 3600;
            // Refunds are granted once per item after all nodes are cleared.
            foreach (var item in reward)
            {
                player.GiveBonus(item.Key, item.Value, "收藏品节点重置", 0, 0L);
            }
            player.AddExtraMessage((int)NotifyType.ItemUpdate, (int)NotifyType.CollectStele);

            TA.LogCollectionSteleReset(player.Role, id);
            return ResponseUtil.Success;
        }


        /// <summary>
        /// 客户端收藏品节点自动分解
        /// </summary>
        public async ETTask<DData> CMD_COLLECTION_AUTO(Player player, DData args)
        {
            // The flag is stored as sent, with no validation.
            var v = args.QueryBoolean("v");
            player.CollectionStele.AutoDecompose = v;

            return ResponseUtil.Success;
        }
        #endregion
    }
}
