/*
 * Equips or clears the child chip attached to a main slot. Clearing needs only a valid unlocked
 * slot. Equipping needs CanEquipChild to accept the slot, which also yields the main chip, and
 * then a chip that exists, is not that main, has a config, differs in class from the main and from
 * other occupied chips, causes no mutex conflict and is not a main anywhere. A chip already a
 * child in another slot is moved here.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_ENGRAMFORGE_EQUIP_CHILD : RoleCommand
    {
		public override ushort GetMsgID()
		{
			return 9708;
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
				info.ClearEquipChildSlot(target, no);
				return ResponseUtil.Success;
			}

			EngramForgeItemEns masterItem;
			EngramForgeItemConfig masterConfig;
			// This runs before the iid is read, so a refused slot fails whatever chip was sent.
			if (!EngramForgeEquipHelper.CanEquipChild(player.Role, target, no, out masterItem, out masterConfig))
			{
				return ResponseUtil.CommonError("Data_Error");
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

			if (iid == info.GetEquipIid(target, no))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			EngramForgeItemConfig childConfig = EngramForgeItemConfigCategory.Instance.Get(item.ClassId);
			if (childConfig == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			if (item.ClassId == masterItem.ClassId || EngramForgeEquipHelper.HasSameClassOccupied(player.Role, target, iid, item.ClassId, 0))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			if (info.HasEngramMutexConflict(player.Role.EngramForgeItems, target, iid, item.ClassId))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			// A chip serving as a main in any slot must be unequipped first.
			if (info.GetEquipSlot(target, iid) > 0)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			int currentChildSlot = info.GetEquipChildSlot(target, iid);
			// Already the child of this slot: nothing changes.
			if (currentChildSlot == no)
			{
				return ResponseUtil.Success;
			}

			if (currentChildSlot > 0)
			{
				info.ClearEquipChildSlot(target, currentChildSlot);
			}

			info.SetEquipChildIid(target, no, iid);
			return ResponseUtil.Success;
		}
	}
}
