/*
 * Handles message 4231, removing an emblem from the unit wearing it, refreshing that unit and
 * logging the removed attributes.
 */
using ETModel;
using System;

namespace ETHotfix
{
	public class CMD_EMBLEM_TAKEOFF : RoleCommand
	{
        public override ushort GetMsgID()
        {
            return 4231;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
			var iid = args.QueryLong("id");

			var emblem = player.Emblems.Get(iid);
			if (emblem == null)
				return ResponseUtil.CommonError("Data_Error");

			// An emblem that is not equipped is already off, so the request succeeds without any
			// change.
			if (!emblem.IsEquip)
				return await ResponseUtil.SuccessTask();



			var current = player.GetUnit(emblem.Equiper);
			if(current == null)
			{
				// A missing wearer leaves a stale Equiper, which is cleared before the error is
				// reported.
				emblem.Equiper = 0;
				return ResponseUtil.CommonError("Unit_NoFound");
			}

			// Any emblem not in EmblemSlot1 is logged as slot 2.
			var slot = current.EmblemSlot1 == iid ? 1 : 2;

			player.TakeOffEmblem(iid, emblem.Equiper);
			current.RefreshEmblem();

			var cfg = emblem.GetConfig();
			var removeDic = new DData(cfg.Attr1, cfg.AttrValue1, cfg.Attr2, cfg.AttrValue2, cfg.Attr3, cfg.AttrValue3);

			player.LogEquipEmblem(LogType.EquipEmblem_TakeOff, current.UnitId, current.Index, slot, emblem.ClassId, emblem.Index, removeDic, 0, string.Empty, DData.Empty, "纹章");

			return await ResponseUtil.SuccessTask();
		}
	}
}
