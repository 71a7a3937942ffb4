/*
 * Rerolls a chip's unlocked attribute entries and stores the result as pending RebuildAttrs,
 * leaving the live attributes unchanged until the rebuild-set command (9710) applies or discards
 * it. Chip items and gold are both charged, each scaling with how many entries are locked, and the
 * gold spent is added to the chip's renum counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public class CMD_ENGRAMFORGE_REBUILD : RoleCommand
    {
		const int RebuildItemCostIndex = 0;
		const int RebuildGoldCostIndex = 1;

		public override ushort GetMsgID()
		{
			return 9709;
		}

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			if (!player.IsUnlock((int)ModuleId.EngramForge))
			{
				return ResponseUtil.CommonError("Unlock_Function");
			}

			long iid = args.QueryLong("iid");
			EngramForgeItemEns item = player.Role.EngramForgeItems.Get(iid);
			if (item == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			EngramForgeItemConfig equipConfig = EngramForgeItemConfigCategory.Instance.Get(item.ClassId);
			if (!EngramForgeRebuildHelper.IsRebuildQuality(equipConfig))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			List<int> currentLockSlots = EngramForgeRebuildHelper.GetLockSlots(item.Attrs, equipConfig.EntryNum);
			// With every entry locked there is nothing to reroll.
			if (currentLockSlots.Count >= equipConfig.EntryNum)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			int itemCost = GetRebuildCost(RebuildItemCostIndex, currentLockSlots.Count);
			int goldCost = GetRebuildCost(RebuildGoldCostIndex, currentLockSlots.Count);
			if (!player.Role.CheckCost((int)ItemId.Chip, itemCost))
			{
				return ResponseUtil.CommonError("NotEnough_Item");
			}

			if (!player.Role.CheckGold(goldCost))
			{
				return ResponseUtil.CommonError("NotEnough_Gold");
			}

			// The new attributes are built before anything is charged, so a failed build costs
			// nothing.
			DData restAttrs = EngramForgeRebuildHelper.BuildRebuildAttrs(equipConfig, item.Attrs, new HashSet<int>(currentLockSlots));
			if (restAttrs == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			player.CostItem((int)ItemId.Chip, itemCost, "机魂芯片洗炼", true);
			player.Role.UseGold(goldCost, "机魂芯片洗炼");
			item.SetInt("renum", goldCost + item.GetInt("renum"));
			item.RebuildAttrs = EngramForgeInfoExtension.CloneEngramForgeItemData(restAttrs);

			return ResponseUtil.Success;
		}

		/// <summary>
		/// Base cost times locks plus one: a base of 100 with 2 locked entries costs 300; a
		/// negative lock count counts as 0.
		/// </summary>
		static int GetRebuildCost(int costIndex, int lockCount)
		{
			int baseCost = GetRebuildBaseCost(costIndex);
			return baseCost * (Math.Max(0, lockCount) + 1);
		}

		/// <summary>
		/// Index 0 of CommonConfig.EngramForgeReBuid is the item cost and index 1 the gold cost; a
		/// missing array, a short array or a negative entry gives 0.
		/// </summary>
		static int GetRebuildBaseCost(int costIndex)
		{
			int[] costs = CommonConfig.EngramForgeReBuid;
			return costs == null || costs.Length <= costIndex ? 0 : Math.Max(0, costs[costIndex]);
		}
	}
}
