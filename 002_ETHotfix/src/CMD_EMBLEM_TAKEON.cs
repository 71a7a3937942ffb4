/*
 * Handles message 4230, putting an emblem into a slot of a unit. Whatever sat in that slot is
 * cleared first. If the new emblem was worn elsewhere, the two swap and the displaced one moves to
 * the old wearer; otherwise the displaced one is simply unequipped. The target unit is then
 * refreshed, Equiper is updated and the change is logged.
 */
using ETModel;
using System;

namespace ETHotfix
{
	public class CMD_EMBLEM_TAKEON : RoleCommand
	{
        public override ushort GetMsgID()
        {
            return 4230;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
			var iid = args.QueryLong("id");
			var uid = args.QueryLong("uid");
			var slot = args.QueryInt("s");

			var emblem = player.Emblems.Get(iid);
			if (emblem == null)
				return ResponseUtil.CommonError("Data_Error");


			var current = player.GetUnit(uid);
			if(current == null)
				return ResponseUtil.CommonError("Unit_NoFound");

			// The slot must be unlocked for the unit's quality and the player's level.
			if (!UnitEnsExtension.CheckEmblemSlot(current.Quality, slot, player.Level))
				return ResponseUtil.CommonError("Emblem_Locked");

			var cfg = emblem.GetConfig();
			var addDic = new DData(cfg.Attr1, cfg.AttrValue1, cfg.Attr2, cfg.AttrValue2, cfg.Attr3, cfg.AttrValue3);
			DData removeDic = null;

			var prevIID = current.GetEmblem(slot);
			var prevEmblem = player.Emblems.Get(prevIID);
			if(prevEmblem != null)
			{
				current.SetEmblem(slot, 0);
				current.RefreshEmblem();
			}


			if (emblem.IsEquip)
			{
				var old = player.GetUnit(emblem.Equiper);
				if(old == null)
				{
					emblem.Equiper = 0;
					return ResponseUtil.CommonError("Unit_NoFound");
				}

				var slotIndex = old.EmblemSlot1 == iid ? 1 : 2;


				// On the old wearer, puts the displaced emblem's id, or 0 when the target slot was
				// empty, in place of the moved emblem.
				old.ReplaceEmblem(emblem.IID, prevEmblem?.IID ?? 0);
				old.RefreshEmblem();

				if(prevEmblem != null)
					prevEmblem.Equiper = old.IID;

				var prevCfg = prevEmblem?.GetConfig();
				removeDic = new DData(prevCfg?.Attr1 ?? string.Empty, prevCfg?.AttrValue1 ?? (Fix64)0, prevCfg?.Attr2 ?? string.Empty, prevCfg?.AttrValue2 ?? (Fix64)0, prevCfg?.Attr3 ?? string.Empty, prevCfg?.AttrValue3 ?? (Fix64)0);
				player.LogEquipEmblem(LogType.EquipEmblem_Replace, old.UnitId, old.Index, slotIndex, emblem.ClassId, emblem.Index, addDic, prevEmblem?.ClassId ?? 0, prevEmblem?.Index ?? string.Empty, removeDic, "纹章");
			}
			else
			{
				// With no old wearer, the displaced emblem returns to the bag unequipped.
				if(prevEmblem != null)
					prevEmblem.Equiper = 0;
			}

			current.SetEmblem(slot, emblem.IID);
			current.RefreshEmblem();
			// Equiper is written last so that it names the unit now holding the emblem.
			emblem.Equiper = current.IID;

			var type = prevEmblem != null ? LogType.EquipEmblem_Replace : LogType.EquipEmblem_TakeOn;
			player.LogEquipEmblem(type, current.UnitId, current.Index, slot + 1, prevEmblem?.ClassId ?? 0, prevEmblem?.Index ?? string.Empty, removeDic ?? new DData(), emblem.ClassId, emblem.Index, addDic, "纹章");

			player.Role.AddTaskRecord(TaskType.EmblemOn, 1);
			return await ResponseUtil.SuccessTask();
		}
	}
}
