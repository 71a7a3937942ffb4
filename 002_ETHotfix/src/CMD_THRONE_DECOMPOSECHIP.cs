/*
 * Breaks throne pieces down into the item set in each throne's config. Every key in args is a
 * throne template id, and its value is how many pieces of that throne to break down.
 */
using System;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    public class CMD_THRONE_DECOMPOSECHIP : RoleCommand
    {
        public override ushort GetMsgID() => (ushort)MSGID.THRONE_DECOMPOSECHIP;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // A null or empty args gives "Throne_NotSelected" before any cost is taken.
            if((args?.Count ?? 0) <= 0) return ResponseUtil.CommonError( "Throne_NotSelected");

            foreach (var tplId in args)
            {
                int id = Convert.ToInt32(tplId.Key);
                int num = args.QueryInt(tplId.Key);
                if (num <= 0) continue;

                ThroneConfig config = ThroneConfigCategory.Instance.Get(id);
                var chipId = ItemHelper.GetPieceId(config.Id);
                // An entry with a non-positive count, or with more pieces than the player owns, is
                // skipped without an error. The other entries are still processed, so one request
                // can partly succeed.
                if (!player.Role.CheckCost(chipId, num)) continue;

                player.CostItem(chipId, num, "契物碎片分解", true);
                // The reward grows linearly with the count. For example, DItemNum 3 with num 4
                // gives 12 of DItem.
                player.GiveBonus(config.DItem, config.DItemNum * num, "契物碎片分解");
            }
            return await ResponseUtil.SuccessTask();
        }
    }
}
