/*
 * Breaks the link from one unit to the unit it points at, for a fixed price of 100 diamonds. The
 * unit must exist, must not be IsPartEx, and must have a Link to a unit the player still owns.
 * Both sides of the link are cleared and the resonance level limit is recalculated.
 */
using System;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    public class CMD_UNIT_OTHERWORLD_DISLINK : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return RoleMsg.ID_UNIT_OTHERWORLD_DISLINK;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            long iid = args.QueryLong("iid");

            if (!player.ContainsUnit(iid))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            UnitEns prev = player.GetUnit(iid);
            if (prev.IsPartEx())
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            if (prev.Link <= 0 || !player.ContainsUnit(prev.Link))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            if (!player.CheckDiamond(100))
            {
                return ResponseUtil.CommonError("NotEnough_Diamond");
            }

            // Diamonds are taken only after every check has passed, so a refused request costs
            // nothing.
            player.UseDiamond(100, "英雄解除共鸣");

            var next = player.GetUnit(prev.Link);

            // Link on the source and Linked on the target are cleared together so that neither
            // side keeps a dangling reference.
            prev.Link = 0;
            next.Linked = 0;

            player.Role.ResonanceInfo.RefreshLevelLimit();

            DData resDb =await ResponseUtil.SuccessTask();
            return resDb;
        }
    }
}
