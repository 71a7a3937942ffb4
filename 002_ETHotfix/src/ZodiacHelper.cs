/*
 * Checks and carries out zodiac star upgrades, per-job resets and stele upgrades for a player.
 * Each Check method returns a message key on failure or null when the action is allowed. Each CMD_
 * handler runs its check, repeats the cost calculation, spends the cost, changes player.Zodiac,
 * refreshes the derived attributes and adds an extra message before replying. Per-level costs come
 * from ZodiacAttrConfig rows looked up by group and level, and a reset refunds the sum of those
 * rows for the levels being removed.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [HideInHierarchy]
    public class ZodiacHelper : SingleComponent<ZodiacHelper>
    {
        /// <summary>
        /// Sums gold and CostNum over levels curLevel+1 through curLevel+addLevel but keeps only
        /// the last level's CostItem. For example, at level 3 with addLevel 2, the gold of levels 4
        /// and 5 is added and the item of level 5 is checked. A task condition on any of those
        /// levels blocks the whole upgrade.
        /// </summary>
        public string CheckStarUpgrade(Player player, int starId, int addLevel = 1, bool showTip = false)
        {
            ZodiacConfig config = ZodiacConfigCategory.Instance.Get(starId);
            if (config == null)
            {
                return "Data_Error";
            }

            if (addLevel <= 0)
            {
                return "Data_Error";
            }

            int curLevel = player.Zodiac.GetLevel(config.Id);
            if (config.MaxLv > 0 && curLevel >= config.MaxLv)
            {
                return "Zodiac_MaxLevel";
            }

            // Catches multi-level requests that would overshoot the cap even when the current
            // level is below it.
            if (curLevel + addLevel > GetStarMaxLevel(config))
            {
                return "Zodiac_MaxLevel";
            }

            int costItem = 0;
            int gold = 0;
            int costNum = 0;
            for (int i = 1; i <= addLevel; i++)
            {
                ZodiacAttrConfig attrConfig = ZodiacAttrConfigCategory.Instance.GetConfig(config.Group, curLevel + i);
                gold += attrConfig.Gold;
                costNum += attrConfig.CostNum;
                costItem = attrConfig.CostItem;
                if (attrConfig.Task > 0 && !attrConfig.CheckAttrTask(player,config.Job))
                {
                    return "Zodiac_Cond_DisArrived";
                }
            }
            
            if (!player.CheckCost(costItem, costNum))
            {
                return "Zodiac_UpgradeItem_Deficiency";
            }
            
            // Gold is checked only when the total is positive.
            if (gold > 0 && !player.CheckGold(gold))
            {
                return "NotEnough_Gold";
            }

            return null;
        }

        /// <summary>
        /// Returns the smaller of MaxLv and the group's highest level, ignoring MaxLv when it is
        /// not positive. For example, MaxLv 10 with a group maximum of 15 gives 10; MaxLv 0 gives
        /// 15.
        /// </summary>
        public int GetStarMaxLevel(ZodiacConfig cfg)
        {
            int maxLayer = ZodiacAttrConfigCategory.Instance.GetGroupMaxLevel(cfg.Group);
            if (cfg.MaxLv > 0 && cfg.MaxLv < maxLayer)
            {
                return cfg.MaxLv;
            }

            return maxLayer;
        }

        /// <summary>
        /// A job counts as active if at least one of its stars is above level 0; a job with no
        /// stars returns Zodiac_UnActive.
        /// </summary>
        public string CheckStarLevel(Player player,UnitJob job)
        {
            List<ZodiacConfig> list = ZodiacConfigCategory.Instance.GetJobAttrs(job);
            bool isActive = false;
            foreach (ZodiacConfig cfg in list)
            {
                if (player.Zodiac.GetLevel(cfg.Id) > 0)
                {
                    isActive = true;
                    break;
                }
            }
            
            if (!isActive)
            {
                return "Zodiac_UnActive";
            }
            return null;
        }

        public string CheckStarReset(Player player, UnitJob job)
        {
            string tip = CheckStarLevel(player, job);
            if (tip != null)
            {
                return tip;
            }

            // The first reset of a job, when its ZodiacReset record is still 0 or below, costs
            // nothing; later resets need 1000 diamonds.
            if (player.GetRecord(RecordType.ZodiacReset, (int)job) <= 0)
            {
                return null;
            }
            
            
            
            if (!player.CheckDiamond(1000))
            {
                return "NotEnough_Diamond";
            }
            return null;
        }

        /// <summary>
        /// Passes only if every non-SkillStar star of the job is at level 1 or higher.
        /// </summary>
        public string CheckStarLimitUpgrade(Player player, UnitJob job)
        {
            bool success = true;
            List<ZodiacConfig> list = ZodiacConfigCategory.Instance.GetJobAttrs(job);
            foreach (ZodiacConfig cfg in list)
            {
                if (cfg.Type == ZodiacType.SkillStar)
                {
                    continue;
                }
                if (player.Zodiac.GetLevel(cfg.Id) <= 0)
                {
                    success = false;
                    break;
                }
            }
            if (!success)
            {
                return "Zodiac_Limit_Upgrade";
            }
            return null;
        }
        
        /// <summary>
        /// Finds the stele's level within its current step and checks the cost of the next level.
        /// For example, SteleLevel 12 in a step whose config Level is 10 gives 2, so the cost of
        /// level 3 is checked.
        /// </summary>
        public string CheckSteleUpgrade(Player player,bool showTip = false)
        {
            ZodiacSteleConfig curConfig = GetCurSteleConfig(player.Zodiac);
            
            if (player.Zodiac.SteleLevel >= ZodiacSteleConfigCategory.Instance.MaxLevel)
            {
                return "Zodiac_Stele_MaxLevel";
            }

            int level = player.Zodiac.SteleLevel - curConfig.Level;
            
            ZodiacAttrConfig attrConfig = ZodiacAttrConfigCategory.Instance.GetConfig(curConfig.Group, level+1);
            
            if (!player.CheckCost(attrConfig.CostItem, attrConfig.CostNum))
            {
                return "Zodiac_UpgradeItem_Deficiency";
            }
            
            return null;
        }

        /// <summary>
        /// Level 1 or lower uses the bare skill key; higher levels append the number, so level 3
        /// gives skill + "3".
        /// </summary>
        public string GetSkillKey(string skill,int level)
        {
            if (level <= 1)
            {
                return skill;
            }

            return $"{skill}{level}";
        }
        
        /// <summary>
        /// Resolves the step for the current level first, then the config for that step and level.
        /// </summary>
        public ZodiacSteleConfig GetCurSteleConfig(ZodiacInfo zodiac)
        {
            int level = zodiac.SteleLevel;
            int step = ZodiacSteleConfigCategory.Instance.GetStep(level);
            return ZodiacSteleConfigCategory.Instance.GetConfig(step, level);
        }

        public async ETTask<DData> CMD_ZODIAC_UPGRADE(Player player, DData args)
        {
            int star = args.QueryInt("star");
            // level is the number of levels to add, not a target level.
            int level = args.QueryInt("level");
            
            string tip = CheckStarUpgrade(player, star, level);
            if (tip != null)
            {
                return tip.CommonError();
            }

            ZodiacConfig config = ZodiacConfigCategory.Instance.Get(star);
            int curLevel = player.Zodiac.GetLevel(star);
            
            int costItem = 0;
            int gold = 0;
            int costNum = 0;
            // Repeats the summing done in CheckStarUpgrade, without the task checks, to get the
            // amounts to charge.
            for (int i = 1; i <= level; i++)
            {
                ZodiacAttrConfig attrConfig = ZodiacAttrConfigCategory.Instance.GetConfig(config.Group, curLevel + i);
                gold += attrConfig.Gold;
                costNum += attrConfig.CostNum;
                costItem = attrConfig.CostItem;
            }

            if (!player.CheckCost(costItem, costNum))
            {
                return "Zodiac_UpgradeItem_Deficiency".CommonError();
            }
            
            if (!player.CheckGold(gold))
            {
                return "NotEnough_Gold".CommonError();
            }
            
            // Costs are taken before the level changes, and the layer level is read after
            // AddLevel, so the recorded MaxZodiacCurLayer reflects the new levels.
            player.CostItem(costItem, costNum, "星座升级");
            if (gold > 0)
            {
                player.UseGold(gold, "星座升级");
            }
            
            int preLayerLevel = ZodiacConfigCategory.Instance.GetJobLevel(player, config.Job);
            player.Zodiac.AddLevel(star, level);

            int curLayerLevel = ZodiacConfigCategory.Instance.GetJobLevel(player,config.Job);
            GiftPackComponentSystem.TryPushZodiac(GiftPackComponent.Instance, player.Role);
            player.Role.SetTaskMaxRecord(RecordType.MaxZodiacCurLayer, curLayerLevel);

            // The result of TryUpgradeStarByStar is returned to the client under the key slv.
            int slv = player.TryUpgradeStarByStar(star);
            player.Role.CultivateData.RefreshZodiacJobAttr(config.Job);

            player.AddExtraMessage(11, 18);
            return new DData("slv",slv);
        }

        public async ETTask<DData> CMD_ZODIAC_RESET(Player player, DData args)
        {
            UnitJob job = args.QueryEnum<UnitJob>("job", false);
            string tip = CheckStarReset(player, job);
            if (tip != null)
            {
                return tip.CommonError();
            }

            // Same condition as in CheckStarReset: diamonds are taken only when a reset has
            // already been recorded for this job.
            if (player.GetRecord(RecordType.ZodiacReset, (int)job) > 0)
            {
                player.UseDiamond(1000, "星座重置");
            }
            
            // Setting the record to 1 makes every later reset of this job cost diamonds.
            player.SetRecord(RecordType.ZodiacReset, (int)job, 1);
            
            int curLayerLevel = ZodiacConfigCategory.Instance.GetJobLevel(player, job);

            
            ResetUnitJobStar(player, job);
            player.Role.CultivateData.RefreshZodiacJobAttr(job);
            
            player.AddExtraMessage(11, 18);

            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// For each star of the job, adds the gold and item cost of levels 1 through its current
        /// level to a refund table, then sets the star to 0. For example, a star at level 2 refunds
        /// the costs of levels 1 and 2. Refunds are then given out once per item id, with gold
        /// under ItemConstId.Gold.
        /// </summary>
        public void ResetUnitJobStar(Player player,UnitJob job)
        {
            Dictionary<int, int> bonus = new Dictionary<int, int>();
            List<ZodiacConfig> attrs = ZodiacConfigCategory.Instance.GetJobAttrs(job);
            foreach (ZodiacConfig config in attrs)
            {
                int level = player.Zodiac.GetLevel(config.Id);
                for (int i = 1; i <= level; i++)
                {
                    ZodiacAttrConfig attrConfig = ZodiacAttrConfigCategory.Instance.GetConfig(config.Group, i);
                    CollectionHelper.AddValue(bonus,  ItemConstId.Gold, attrConfig.Gold);
                    CollectionHelper.AddValue(bonus, attrConfig.CostItem, attrConfig.CostNum);
                }
                player.Zodiac.SetLevel(config.Id, 0);
            }

            if (bonus.Count > 0)
            {
                bonus.Foreach(key =>
                {
                    player.GiveBonus(key, bonus[key], "星座重置");
                });
            }
        }

        public async ETTask<DData> CMD_ZODIAC_STELE_UPGRADE(Player player, DData args)
        {
            string returnTip = ZodiacHelper.Instance.CheckSteleUpgrade(player);
            if (returnTip != null)
            {
                return returnTip.CommonError();
            }
            
            // Repeats the stele cost lookup from CheckSteleUpgrade, then charges the item before
            // raising SteleLevel by one.
            ZodiacSteleConfig config = GetCurSteleConfig(player.Zodiac);
            int level = player.Zodiac.SteleLevel - config.Level;
            ZodiacAttrConfig attrConfig = ZodiacAttrConfigCategory.Instance.GetConfig(config.Group, level+1);
            
            player.CostItem(attrConfig.CostItem, attrConfig.CostNum, "星碑升级");
            player.Zodiac.SteleLevel++;
            player.Role.CultivateData.RefreshZodiacSteleAttr();
            player.AddExtraMessage(11, 18);
            
            return await ResponseUtil.SuccessTask();
        }

        public DData BuildZodiacLevel(Role role, UnitJob job)
        {
            DData result = new DData();
            return result;
        }
    }
}
