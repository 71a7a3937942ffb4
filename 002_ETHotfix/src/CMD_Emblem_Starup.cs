/*
 * Stars up an emblem. After CheckEmblemStar passes, it spends ItemNum2 of ItemId2, ItemNum1 copies
 * of the material emblem with the same sub key, and one copy of the emblem itself. It then grants
 * one emblem of the class whose main key is one higher. If uid names an existing unit, that unit's
 * slot is switched to the new class and both Equipers lists are updated. The new class id is
 * returned.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    //请求升星
    public class CMD_EMBLEM_STARUP: RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_EMBLEM_STARUP;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var id = args.QueryLong("id",0);
            var unitIID = args.QueryLong("uid",0);

            var ens = player.Emblems.Get(id);
            if(ens == null)
                return ResponseUtil.CommonError("Data_Error");

            var code = ens.CheckEmblemStar(unitIID > 0,true);
            if( code!=null)
                return ResponseUtil.CommonError(code);

            var subKey = EmblemEnsExtension.GetSubKey(ens.ClassId);
            var cost = ens.GetCostConfig();
            player.CostItem(cost.ItemId2, cost.ItemNum2, "圣痕升星", true);
            // Emblems are looked up by a key built from main key and sub key, the same form used
            // for newClass below.
            var eny = player.Emblems.Get(EmblemEnsExtension.BuildKey(cost.ItemId1, subKey));
            eny.Amount -= cost.ItemNum1;
            ens.Amount -= 1;

            player.LogEmblem(LogType.EmblemStar, ens.ClassId,ens.Index, ens.GetQuality(), 0, ens.Level, ens.Level,player.Profile.EmblemValue, ens.GetLogSkills(),null, "圣痕升星", "圣痕", 1); // 强化道具扣除
            player.LogEmblem(LogType.EmblemStar, eny.ClassId,eny.Index, eny.GetQuality(), 0, eny.Level, eny.Level,player.Profile.EmblemValue, eny.GetLogSkills(),null, "圣痕升星", "圣痕", cost.ItemNum1); // 强化道具

            var newClass = EmblemEnsExtension.BuildKey(EmblemEnsExtension.GetMainKey(ens.ClassId)+1, subKey);
            // newClass is also passed as the id, so the next lookup uses that same key.
            player.GiveBonus(newClass,1,"圣痕升星",0,newClass);
            var newEns = player.Emblems.Get(newClass);
            if(unitIID > 0)
            {
                var unit = player.GetUnit(unitIID);
                if (unit != null)
                {
                    unit.ReplaceEmblem(id, newClass);
                    ens.Equipers.Remove(unitIID);
                    ens.Equipers = ens.Equipers;
                    // 将装备该圣痕的新的圣痕记录上
                    newEns.Equipers ??= new List<long>();
                    newEns.Equipers.Add(unitIID);
                    newEns.Equipers = newEns.Equipers;
                    unit.RefreshEmblem();
                }
            }
            return new DData()
            {
                {"id",newClass}
            };
        }
    }
}
