/*
 * Resets the custom talent tree for a fixed diamond price. It refunds the custom engram cores held
 * in every non-free node, resets levels through the highest non-free config id, clears equip slots
 * other than those whose slot node is free, and recomputes both design and talent attributes. All
 * checks run before diamonds are spent, and the reply carries the exported bonus so the client
 * sees the refund.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public class CMD_ENGRAMFORGE_CUSTOM_RESET : RoleCommand
    {
		const int ResetDiamondCost = 500;

		public override ushort GetMsgID()
		{
			return 9705;
        }

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			if (!player.IsUnlock((int)ModuleId.EngramForge))
			{
				return ResponseUtil.CommonError("Unlock_Function");
			}

			EngramForgeInfo info = player.Role.EngramForgeInfo;
			int refundCore = GetCustomResetRefundCore(info, out int maxConfigId);
			// A tree with nothing invested is rejected before any diamond is taken.
			if (refundCore <= 0 || maxConfigId <= 0)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			if (!player.CheckDiamond(ResetDiamondCost))
			{
				return ResponseUtil.CommonError("NotEnough_Diamond");
			}

			player.UseDiamond(ResetDiamondCost, "机魂天赋树重置");
			if (refundCore > 0)
			{
				player.GiveBonus((int)ItemId.CustomEngramCore, refundCore, "机魂天赋树重置");
			}

			// Slots 1 to 4 are kept only when their slot node config is free; the list is built
			// before any slot is cleared.
			int[] keepEquipSlots = GetCustomResetKeepEquipSlots();
			info.ResetCustomLevels(maxConfigId);
			info.ClearAllEquipSlots(keepEquipSlots);
			player.Role.CultivateData.RefreshEngramForgeItemAttr();
			player.AddExtraMessage(ExtraMessageType.Cultivate, (long)SVRAttrType.ENGRAM_DESIGN);
			player.Role.CultivateData.RefreshEngramForgeCustomAttr();
			player.AddExtraMessage(ExtraMessageType.Cultivate, (long)SVRAttrType.ENGRAM_TALENT);
			return new DData("bonus", player.Role.ExportBonus());
		}

		static int[] GetCustomResetKeepEquipSlots()
		{
			List<int> slots = new List<int>();
			for (int i = 1; i <= 4; i++)
			{
				EngramForgeCustomConfig config = EngramForgeCustomConfigCategory.Instance.GetSlotNode(i);
				if (config != null && config.isFree)
				{
					slots.Add(i);
				}
			}

			return slots.ToArray();
		}

		/// <summary>
		/// Sums level times NeedNum over all non-free configs, e.g. level 2 at NeedNum 5 refunds
		/// 10, and reports the largest non-free id even for nodes still at level 0; a null info
		/// yields 0 and the caller fails.
		/// </summary>
		static int GetCustomResetRefundCore(EngramForgeInfo info, out int maxConfigId)
		{
			int refund = 0;
			maxConfigId = 0;
			if (info == null)
			{
				return refund;
			}

			foreach (EngramForgeCustomConfig config in EngramForgeCustomConfigCategory.Instance.Values)
			{
				if (config == null || config.isFree)
				{
					continue;
				}

				if (config.Id > maxConfigId)
				{
					maxConfigId = config.Id;
				}

				int level = info.GetCustomLevel(config.Id);
				if (level > 0 && config.NeedNum > 0)
				{
					refund += level * config.NeedNum;
				}
			}

			return refund;
		}
	}
}
