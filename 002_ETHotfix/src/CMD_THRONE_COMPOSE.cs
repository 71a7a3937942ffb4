/*
 * Handles a throne compose request. ThroneHelper validates it first, then the pieces of the
 * requested throne are spent and one copy of that throne is added to the role.
 */
using System;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    public class CMD_THRONE_COMPOSE : RoleCommand
    {
        public override ushort GetMsgID() => (ushort)MSGID.THRONE_COMPOSE;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int id = args.QueryInt("throne");
            // 检查合成
            string valid = SingleComponent<ThroneHelper>.Instance.CheckThroneCompose(player, id);
            // A non-null string from the check is an error key that goes back to the client. The
            // cost and grant below depend on this check having passed.
            if (valid != null) return ResponseUtil.CommonError(valid);

            ThroneConfig config = ThroneConfigCategory.Instance.Get(id);
            // The number of pieces needed depends only on the throne's quality, read from the star
            // config table.
            int num = ThroneStarConfigCategory.Instance.GetComposeNum(config.Quality);
            player.CostItem(ItemHelper.GetPieceId(id), num, "契物合成", true);
            player.Role.AddThrone(id, 1, "契物合成");

            return await ResponseUtil.SuccessTask();
        }
    }
}
