/*
 * Resets a throne to level 1. It refunds a share of the gold and stone summed from the level
 * configs below its current level, charges 500 diamonds, and returns the granted bonus.
 */
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    public class CMD_THRONE_REBIRTH : RoleCommand
    {
        public override ushort GetMsgID() => (ushort)MSGID.THRONE_REBIRTH;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int id = args.QueryInt("throne");
            // 检查重生
            string valid = SingleComponent<ThroneHelper>.Instance.CheckThroneRebirth(player, id, false);
            if (valid != null) return ResponseUtil.CommonError(valid);
            var ent = player.Thrones.Get(id);
            // Star and level are read before the reset so the log records the state before
            // rebirth.
            int star = ent.Star;
            int srclevel = ent.Level;

            long gold = 0;
            long stone = 0;
            int quality = ent.Config().Quality;
            // The loop sums the configs for levels 1 through Level-1. For example, a level 4
            // throne sums levels 1, 2 and 3, and a level 1 throne gets nothing back.
            for (int i = 1; i < ent.Level; i++)
            {
                var lvConf = ThroneLevelConfigCategory.Instance.GetConfig(quality, i);
                gold += lvConf.CostGold;
                stone += lvConf.CostStone;
            }
            // The totals are scaled by ThroneRebirthPec as floats. For example, gold 1000 with a
            // rate of 0.8 gives 800.
            player.GiveBonus(1001, ((float)gold * CommonConfig.ThroneRebirthPec).int_value, "契物重生");
            player.GiveBonus(1085, ((float)stone * CommonConfig.ThroneRebirthPec).int_value, "契物重生");
            player.UseDiamond(500, "契物重生");
            ent.Level = 1;
            ent.RefreshThroneAttr();
            //埋点日志
            DA.LogThroneRebirth(ent, srclevel, star);

            DData response = new DData();
            // ExportBonus collects the bonuses granted above so the client can display them.
            response.Set("bonus", player.Role.ExportBonus());
            return response;
        }
    }
}
