/*
 * Equips emblem id into slot s of unit uid, after checking the slot against unit quality and
 * player level. When GetAmount() is zero or less, the emblem is taken from unit eid instead. That
 * unit gets in exchange whatever emblem is now in the target slot, or nothing, and both emblems'
 * Equipers lists are moved to match. Otherwise any emblem displaced from the slot only loses uid
 * from its Equipers. Then the slot is set, the unit refreshed, uid added to the emblem's Equipers,
 * the change logged and task progress recorded.
 */
using ETModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETHotfix
{
    public class CMD_EMBLEM_HOLYTAKEON : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_EMBLEM_HOLYTAKEON;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var id = args.QueryLong("id",0);       //圣痕ID
            var eid = args.QueryLong("eid",0);     //当前装备该圣痕的机甲ID
            var uid = args.QueryLong("uid",0);     //机甲ID
            var slot = args.QueryInt("s",0);        //插槽               

            var ens = player.Emblems.Get(id);
            if(ens == null)
                return ResponseUtil.CommonError("Data_Error");

            var unit = player.GetUnit(uid);
            if (unit == null)
                return ResponseUtil.CommonError("Unit_NoFound");

            //机甲等级+等级限制
            if (!UnitEnsExtension.CheckEmblemSlot(unit.Quality, slot, player.Level))
                return ResponseUtil.CommonError("Emblem_Locked");

            //计算战力 替上去减去此前强化上去的战力
            var config = ens.GetConfig();
            var delta = new DData(){
                {config.Attr1,config.AttrValue1},
                {config.Attr2,config.AttrValue2},
                {config.Attr3,config.AttrValue3}};

            // Stays null unless the swap branch runs; the final log then gets an empty DData
            // instead.
            DData removeDelta = null;
            //此装备已经在别的机甲上，需要先替下来
            var original = player.Emblems.Get(unit.GetEmblem(slot));                        //原装备
            // With no copies left, the emblem is held by unit eid, so it is moved from there
            // rather than taken from stock.
            if (ens.GetAmount() <= 0)
            {
                //--------进行替换------------
                var foreigner = player.Role.GetUnit(eid); 
                if (foreigner == null)
                    return ResponseUtil.CommonError("Unit_NoFound");

                var idx = foreigner.GetEmblemSlot(id);
                // This is 0 when the target slot is empty. That 0 is passed on to ReplaceEmblem,
                // and the Equipers transfer below is skipped.
                var oid = original?.IID ?? 0;
                foreigner.ReplaceEmblem(ens.IID, oid);
                foreigner.RefreshEmblem();
                ens.Equipers.Remove(foreigner.IID);
                ens.Equipers = ens.Equipers;
                if (oid > 0)
                {
                    original.Equipers ??= new List<long>();
                    original.Equipers.Add(foreigner.IID);
                    // The displaced emblem now sits on the eid unit instead of uid.
                    original.Equipers.Remove(unit.IID);
                    original.Equipers = original.Equipers;
                }

                var comparisonConfig = original?.GetConfig();
                removeDelta = new DData(){
                    {comparisonConfig?.Attr1??"",comparisonConfig?.AttrValue1??0},
                    {comparisonConfig?.Attr2??"",comparisonConfig?.AttrValue2??0},
                    {comparisonConfig?.Attr3??"",comparisonConfig?.AttrValue3??0}};
                player.LogEquipEmblem(LogType.EquipEmblem_TakeOn, foreigner.UnitId,foreigner.Index, idx+1, ens.ClassId, ens.Index, delta, original?.ClassId??0, original?.Index ??string.Empty, removeDelta, "圣痕");
            }
            else if (original != null)
            {
                original.Equipers ??= new List<long>();
                original.Equipers.Remove(unit.IID);
                original.Equipers = original.Equipers;
            }
            unit.SetEmblem(slot,ens.IID);
            unit.RefreshEmblem();
            ens.Equipers ??= new List<long>();
            ens.Equipers.Add(unit.IID);
            ens.Equipers = ens.Equipers;

            // This is 2 when a slot occupant was replaced and 1 when the slot was empty.
            var type = original != null ? 2 : 1;
            removeDelta ??= new DData();
            player.LogEquipEmblem(type, unit.UnitId, unit.Index, slot+1, original?.ClassId??0, original?.Index ??string.Empty, removeDelta, ens.ClassId, ens.Index, delta, "圣痕");
            player.Role.AddTaskRecord(1109); // 圣痕镶嵌数量
            return await ResponseUtil.SuccessTask();
        }

    }
}
