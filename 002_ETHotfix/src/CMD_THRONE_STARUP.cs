/*
 * Raises a throne's star by one. It validates, spends the piece cost for the next star, calls
 * ThemeComponentSystem.AssignBalance for the throne's class, increments Star, refreshes
 * attributes, logs, and calls HornThroneStar.
 */
using System;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    public class CMD_THRONE_STARUP : RoleCommand
    {
        public override ushort GetMsgID() => (ushort)MSGID.THRONE_STARUP;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int id = args.QueryInt("throne");
            string valid = SingleComponent<ThroneHelper>.Instance.CheckThroneStarUp(player, id);
            if (valid != null) return ResponseUtil.CommonError(valid);
            var ent = player.Thrones.Get(id);
            int quality = ent.Config().Quality;
            // The cost is looked up for Star + 1, the star being reached. For example, a star 2
            // throne pays the cost listed for star 3.
            int num = ThroneStarConfigCategory.Instance.GetStarChipNum(quality, ent.Star + 1);
            player.CostItem(ItemHelper.GetPieceId(ent.ClassId), num, "契物升星", true);
            ThemeComponentSystem.AssignBalance(SingleComponent<ThemeComponent>.Instance, ent.Domain, ent.ClassId);
            // The increment comes after the cost and balance steps, so those steps still see the
            // old star.
            ent.Star++;
            ent.RefreshThroneAttr();

            //埋点日志
            DA.LogThroneStarUp(ent);

            player.HornThroneStar(ent, quality);

            return await ResponseUtil.SuccessTask();
        }
    }
}
