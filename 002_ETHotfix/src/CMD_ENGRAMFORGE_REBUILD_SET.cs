/*
 * Settles a pending rebuild of a chip: either discards it and returns a copy of the chip's current
 * attributes, or applies it and, when the chip is equipped, recomputes design attributes. A chip
 * without pending RebuildAttrs, or of a non-rebuild quality, is rejected.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_ENGRAMFORGE_REBUILD_SET : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 9710;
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
			if (!EngramForgeRebuildHelper.IsRebuildQuality(equipConfig) || item.RebuildAttrs == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			// The client's choice is read by ShouldApplyRebuildResult; discarding ends the command
			// here.
			if (!EngramForgeRebuildHelper.ShouldApplyRebuildResult(args))
			{
				item.ClearRebuildAttrs();
				return new DData("iid", iid, "attrs", EngramForgeInfoExtension.CloneEngramForgeItemData(item.Attrs));
			}

			if (!item.ApplyRebuildAttrs())
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			// 当前装备实例的白字被替换后，重算装备天赋
			if (player.Role.EngramForgeInfo.IsEquipped(iid))
			{
				player.Role.CultivateData.RefreshEngramForgeItemAttr();
				player.AddExtraMessage(ExtraMessageType.Cultivate, (long)SVRAttrType.ENGRAM_DESIGN);
			}

			return ResponseUtil.Success;
		}
	}
}
