/*
 * Handles taking emblem id off unit uid. It resolves both, calls player.TakeOffEmblem, then drops
 * the unit from the emblem's Equipers list. If the unit no longer exists, only the stale uid is
 * removed from Equipers before the error is returned. If GetUsed() is zero or less, the emblem is
 * taken off with no refresh and no log.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public class CMD_EMBLEM_HOLYTAKEOFF : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_EMBLEM_HOLYTAKEOFF;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var id = args.QueryLong("id",0);              //圣痕ID
            var uid = args.QueryLong("uid",0);            //机甲ID

            var ens = player.Emblems.Get(id);
            if(ens == null)
                return ResponseUtil.CommonError("Data_Error");

            var unit = player.GetUnit(uid);
            if (unit == null)
            {
                ens.Equipers?.Remove(uid);
                // Writes the edited list back through the property; the same write-back follows
                // each in-place Equipers change in these commands.
                ens.Equipers = ens.Equipers;
                return ResponseUtil.CommonError("Unit_NoFound");
            }

            if (ens.GetUsed() <= 0)
            {
                player.TakeOffEmblem(id, uid);
                return await ResponseUtil.SuccessTask();
            }

            // Read before TakeOffEmblem changes the unit; the log records it one-based as slot+1.
            var slot = unit.GetEmblemSlot(id);
            player.TakeOffEmblem(id, uid);

            unit.RefreshEmblem();
            ens.Equipers.Remove(unit.IID);
            ens.Equipers = ens.Equipers;
            //tlog
            var config = ens.GetConfig();
            var val = new DData(){
                {config.Attr1,config.AttrValue1},
                {config.Attr2,config.AttrValue2},
                {config.Attr3,config.AttrValue3}};
            player.LogEquipEmblem(LogType.EquipEmblem_TakeOff, unit.UnitId,unit.Index, slot+1, ens.ClassId, ens.Index, val, 0, string.Empty, DData.Empty, "圣痕");
            return await ResponseUtil.SuccessTask();
        }
    }
}
