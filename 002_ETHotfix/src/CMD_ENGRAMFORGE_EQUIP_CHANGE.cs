/*
 * Swaps the main chips of two different unlocked slots of one team, together with their children,
 * and recomputes design attributes. The source slot must hold an existing chip; the target may be
 * empty, in which case the chip simply moves and the source slot ends empty.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_ENGRAMFORGE_EQUIP_CHANGE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 9713;
		}

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			if (!player.IsUnlock((int)ModuleId.EngramForge))
			{
				return ResponseUtil.CommonError("Unlock_Function");
			}

			int sourceSlot = args.QueryInt("slot");
			int targetSlot = args.QueryInt("toSlot");
			if (!EngramForgeEquipHelper.IsValidSlot(sourceSlot) || !EngramForgeEquipHelper.IsValidSlot(targetSlot) || sourceSlot == targetSlot)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			TeamType target = EngramForgeEquipHelper.GetEquipTeamType(args);
			EngramForgeInfo info = player.Role.EngramForgeInfo;
			if (!EngramForgeEquipHelper.IsSlotUnlocked(info, sourceSlot) || !EngramForgeEquipHelper.IsSlotUnlocked(info, targetSlot))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			long sourceIid = info.GetEquipIid(target, sourceSlot);
			if (sourceIid <= 0 || player.Role.EngramForgeItems.Get(sourceIid) == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			long targetIid = info.GetEquipIid(target, targetSlot);
			// An empty target (iid 0) is allowed; a nonzero target iid must still exist.
			if (targetIid > 0 && player.Role.EngramForgeItems.Get(targetIid) == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			// 子词条可以一起交换，避免交换主词条时丢掉附属词条加成
			long sourceChildIid = info.GetEquipChildIid(target, sourceSlot);
			long targetChildIid = info.GetEquipChildIid(target, targetSlot);

			// Both slots were read before any write, so no write overwrites a value the swap still
			// needs.
			info.SetEquipIid(target, sourceSlot, targetIid);
			info.SetEquipIid(target, targetSlot, sourceIid);
			info.SetEquipChildIid(target, sourceSlot, targetChildIid);
			info.SetEquipChildIid(target, targetSlot, sourceChildIid);

			player.Role.CultivateData.RefreshEngramForgeItemAttr();
			player.AddExtraMessage(ExtraMessageType.Cultivate, (long)SVRAttrType.ENGRAM_DESIGN);
			return ResponseUtil.Success;
		}
	}
}
