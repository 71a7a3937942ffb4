/*
 * Reverts the emblems listed in args. Each key is an emblem IID as text, and its value is the
 * count to revert. For each entry it runs CheckEmblemBack, caps the count at the held amount,
 * charges diamonds, grants the configured back item, refunds each lower upgrade step's materials
 * and lowers Amount. A missing emblem or failed check returns an error at once, and earlier
 * entries stay applied. A zero count or unaffordable diamonds skip just that entry.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class CMD_EMBLEM_BACK: RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_EMBLEM_BACK;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if((args?.Count ?? 0)<=0)
                return ResponseUtil.CommonError("Emblem_NotSelected");

            foreach (var item in args)
            {
                var iid = Convert.ToInt64(item.Key);
                var amount = args.QueryInt(item.Key, 0);

                var ens = player.Emblems.Get(iid);
                if(ens == null)
                    return ResponseUtil.CommonError("Data_Error");

                var code = ens.CheckEmblemBack();
                if(code!=null)
                    return ResponseUtil.CommonError(code);

                // Example: asking for 5 while holding 3 reverts 3.
                amount = Math.Min(amount,ens.GetAmount());
                if(amount<=0)
                    continue;

                var config = ens.GetBackConfig();
                if(!player.Role.CheckCost(ItemConstId.Diamond,config.Diamond*amount))
                    continue;

                player.CostItem(ItemConstId.Diamond,config.Diamond*amount,"圣痕回退");

                if(config.Item>0)
                    player.GiveBonus(config.Item,config.ItemNum*amount,"圣痕回退");

                var classId = (int)(ens as ItemEns).ClassId;
                var mainKey = EmblemEnsExtension.GetMainKey(classId);
                // Each pass steps the main key down one. It refunds that step's ItemId2 materials
                // and ItemNum1 copies of the lower class with the same sub key, each times amount.
                // The step that reaches 1460 also returns one more copy per amount. Starting from
                // main key 1462, the loop runs twice.
                while(mainKey>1460)
                {
                    mainKey -- ;
                    var upgrade = EmblemCostConfigCategory.Instance.GetCostConfig(mainKey);
                    player.GiveBonus(upgrade.ItemId2,upgrade.ItemNum2*amount,"圣痕回退");
                    var itemId = EmblemEnsExtension.BuildKey(upgrade.ItemId1, EmblemEnsExtension.GetSubKey(classId));
                    player.GiveBonus(itemId, upgrade.ItemNum1*amount, "圣痕回退",0,itemId);
                    if (mainKey == 1460)
                        player.GiveBonus(itemId, 1*amount, "圣痕回退",0,itemId);
                }
                (ens as ItemEns).Amount -= amount;
                player.LogEmblem(LogType.EmblemBack, ens.ClassId,ens.Index, ens.GetQuality(), amount, ens.Level, ens.Level,player.Profile.EmblemValue,ens.GetLogSkills(),null, "圣痕回退", "圣痕", amount);
            }
            return await ResponseUtil.SuccessTask();
        }

    }
}
