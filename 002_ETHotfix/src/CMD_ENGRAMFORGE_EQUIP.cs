/*
 * Equips or unequips a main chip in one slot of a team's forge layout. Unequipping clears the
 * slot; equipping rejects a missing item, one whose class is already in use, or one with a mutex
 * conflict, then pulls it out of any child slot, moves it from its old main slot if it had one,
 * and places it in the requested slot. Design attributes are recomputed after every change that
 * reaches the end.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_ENGRAMFORGE_EQUIP : RoleCommand
    {
		public override ushort GetMsgID()
		{
			return 9707;
		}

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			if (!player.IsUnlock((int)ModuleId.EngramForge))
			{
				return ResponseUtil.CommonError("Unlock_Function");
			}

			int no = args.QueryInt("no");
			if (!EngramForgeEquipHelper.IsValidSlot(no))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			TeamType target = EngramForgeEquipHelper.GetEquipTeamType(args);
			EngramForgeInfo info = player.Role.EngramForgeInfo;
			if (!EngramForgeEquipHelper.IsSlotUnlocked(info, no))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			bool needEquip = args.QueryBoolean("equip", false);
			if (!needEquip)
			{
				info.ClearEquipSlot(target, no);
				player.Role.CultivateData.RefreshEngramForgeItemAttr();
				player.AddExtraMessage(ExtraMessageType.Cultivate, (long)SVRAttrType.ENGRAM_DESIGN);
				return ResponseUtil.Success;
			}

			long iid = args.QueryLong("iid");
			if (iid <= 0)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			EngramForgeItemEns item = player.Role.EngramForgeItems.Get(iid);
			if (item == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			if (EngramForgeEquipHelper.HasSameClassEquipped(player.Role, target, iid, item.ClassId, no))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			if (EngramForgeEquipHelper.HasSameClassOccupied(player.Role, target, iid, item.ClassId, no))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			// 作为主槽分配前检查与当前队伍任意位置已装备机魂的互斥，
			// 避免主装备通过服务端校验后才在属性快照阶段因互斥被跳过。
			if (info.HasEngramMutexConflict(player.Role.EngramForgeItems, target, iid, item.ClassId))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			// An item cannot be a main and a child at once, so any child placement is released
			// first.
			int currentChildSlot = info.GetEquipChildSlot(target, iid);
			if (currentChildSlot > 0)
			{
				info.ClearEquipChildSlot(target, currentChildSlot);
			}

			long rejoinChildIid = 0;
			int currentSlot = info.GetEquipSlot(target, iid);
			// Already in this slot: nothing further moves and no refresh is sent.
			if (currentSlot == no)
			{
				return ResponseUtil.Success;
			}

			if (currentSlot > 0)
			{
				// The old slot's child follows the item; a chip moving from slot 2 with child X to
				// slot 4 lands in slot 4 with X still attached.
				rejoinChildIid = info.GetEquipChildIid(target, currentSlot);
				info.ClearEquipSlot(target, currentSlot);
			}

			// Any child the destination slot had is cleared first, so only the rejoining child, if
			// any, sits there.
			info.ClearEquipChildSlot(target, no);
			info.SetEquipIid(target, no, iid);
			if (rejoinChildIid > 0)
			{
				info.SetEquipChildIid(target, no, rejoinChildIid);
			}

			player.Role.CultivateData.RefreshEngramForgeItemAttr();
			player.AddExtraMessage(ExtraMessageType.Cultivate, (long)SVRAttrType.ENGRAM_DESIGN);
			return ResponseUtil.Success;
		}
	}
}
