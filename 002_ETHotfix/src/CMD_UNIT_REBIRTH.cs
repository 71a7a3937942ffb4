/*
 * Rebirths one owned unit through RebirthUnit and replies with the exported bonus. Units that are
 * in resonance, marked IsPartEx or linking to another unit are refused first.
 */
using DATA;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
  public class CMD_UNIT_REBIRTH : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return RoleMsg.ID_UNIT_REBIRTH;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            long iid = args.QueryLong("iid");
            if (!player.ContainsUnit(iid))
            {
                return ResponseUtil.CommonError("Unit_NoFound");
            }
            if (player.Role.ResonanceInfo.CheckUnit(iid))
            {
                return ResponseUtil.CommonError(TipKey.Unit_Resonate_Rebirth);
            }
            var prev = player.GetUnit(iid);
            if (prev.IsPartEx())
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            if (prev.Link > 0)
            {
                return ResponseUtil.CommonError(TipKey.Unit_Link_Rebirth);
            }
            // RebirthUnit returns an error key as a string. A non-empty result is sent back as a
            // CommonError, and in that case no bonus is exported.
            var error = player.RebirthUnit(iid, true, true, true);
            if (!string.IsNullOrEmpty(error))
            {
                return ResponseUtil.CommonError(error);
            }
            DData temp0 = new DData();
            temp0.Set("bonus", player.Role.ExportBonus());
            return temp0;
        }
    }
}
