/*
 * Spends custom engram cores to raise custom talent-tree nodes, walking layers from 1 to
 * GetArrange() and, within a layer, raising each non-free node one level at a time toward its max.
 * investedCore is a running total shared by all layers: each layer first adds the cores already
 * sunk into its own nodes, then each paid upgrade adds its cost, and CheckCustomUnlock judges
 * every step against it. Running short of cores ends the command at once, while a layer that has
 * room to grow but gets no upgrade at all halts progress to later layers. Attributes are refreshed
 * only when at least one level was gained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 一键继续升级机魂天赋树自定义树。
    /// 按层依次把可升级节点逐级升到满级，道具不足或条件不满足时停止。
    /// </summary>
    public class CMD_ENGRAMFORGE_CUSTOM_AUTO : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9712;
        }
        
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlock((int)ModuleId.EngramForge))
            {
				return ResponseUtil.CommonError("Unlock_Function");
            }

			EngramForgeInfo info = player.Role.EngramForgeInfo;
			EngramForgeCustomConfigCategory customConfigCategory = EngramForgeCustomConfigCategory.Instance;
			int upgradeCount = 0;
			int investedCore = 0;
			// Layers are numbered from 1; a missing or empty layer ends the walk.
			for (int arrange = 1; arrange <= customConfigCategory.GetArrange(); ++arrange)
			{
				List<EngramForgeCustomConfig> configList = customConfigCategory.GetNodes(arrange);
				if (configList == null || configList.Count <= 0)
				{
					break;
				}

				for (int i = 0; i < configList.Count; ++i)
				{
					EngramForgeCustomConfig tempConfig = configList[i];
					if (tempConfig == null || tempConfig.isFree)
					{
						continue;
					}
					int level = info.GetCustomLevel(tempConfig.Id);
					if (level > 0 && tempConfig.NeedNum > 0)
					{
						// Example: a node at level 2 with NeedNum 3 adds 6 cores to the running
						// total before any upgrade in this layer.
						investedCore += level * tempConfig.NeedNum;
					}
				}

				// maxLevelBlocked becomes true when any node in this layer is below its max;
				// blockedByCore becomes true after any upgrade succeeds.
				bool maxLevelBlocked = false;
				bool blockedByCore = false;
				for (int i = 0; i < configList.Count; ++i)
				{
					EngramForgeCustomConfig tempConfig = configList[i];
					if (tempConfig == null || tempConfig.isFree)
					{
						continue;
					}

					int level = info.GetCustomLevel(tempConfig.Id);
					int maxLevel = CMD_ENGRAMFORGE_CUSTOM.GetCustomMaxLevel(tempConfig);
					if (maxLevel <= 0 || level >= maxLevel)
					{
						continue;
					}
					maxLevelBlocked = true;
					int levelUpTimes = maxLevel - level;
					for (int j = 0; j < levelUpTimes; ++j)
					{
						// Because investedCore grows with each paid upgrade, a node later in the
						// layer can pass this check thanks to earlier upgrades; a refusal stops
						// only this node.
						if (!CMD_ENGRAMFORGE_CUSTOM.CheckCustomUnlock(tempConfig, info, investedCore))
						{
							break;
						}
						if (tempConfig.NeedNum > 0 && !player.CheckCost((int)ItemId.CustomEngramCore, tempConfig.NeedNum))
						{
							// Running out of cores after some upgrades counts as success, so the
							// levels already gained are kept and refreshed.
							if (upgradeCount > 0)
							{
								RefreshCustom(player);
								return ResponseUtil.Success;
							}
							return ResponseUtil.CommonError("NotEnough_Item");
						}
						if (tempConfig.NeedNum > 0)
						{
							player.CostItem((int)ItemId.CustomEngramCore, tempConfig.NeedNum, "机魂天赋树自动", true);
							investedCore += tempConfig.NeedNum;
						}

						level = level + 1;
						info.SetCustomLevel(tempConfig.Id, level);
						upgradeCount = upgradeCount + 1;
						blockedByCore = true;
					}
				}
				// 本层有可升节点但仍无法成功升级（道具不足或条件拦截）→不继续向外层推进
				if (maxLevelBlocked && !blockedByCore)
				{
					break;
				}
			}

			if (upgradeCount <= 0)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			RefreshCustom(player);
			return ResponseUtil.Success;
        }

		static void RefreshCustom(Player player)
		{
			player.Role.CultivateData.RefreshEngramForgeCustomAttr();
			player.AddExtraMessage(ExtraMessageType.Cultivate, (long)SVRAttrType.ENGRAM_TALENT);
		}
	}
}
