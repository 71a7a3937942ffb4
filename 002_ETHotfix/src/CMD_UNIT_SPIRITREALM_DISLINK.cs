/*
 * Breaks a unit's spirit realm link for 100 diamonds. It clears the link id on the unit and the
 * back-reference on the hero it pointed to, then refreshes the unit's link effects and growth.
 */
using ETModel;
using System;

namespace ETHotfix
{
    /// <summary>
    ///英雄解除共鸣
    /// </summary>
    public class CMD_UNIT_SPIRITREALM_DISLINK : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2041;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            long spId = args.QueryLong("iid");
            if (!player.ContainsUnit(spId))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            UnitEns unit = player.GetUnit(spId);
            if (unit.IsPartEx()) return ResponseUtil.CommonError("Data_Error");
            if (!player.CheckDiamond(100)) return ResponseUtil.CommonError("NotEnough_Diamond");

            // Diamonds are spent before the link is cleared. The hero is looked up through
            // SpiritRealmLink before that field is set to 0.
            player.UseDiamond(100, "英雄解除共鸣");
            UnitEns heroUnit = player.GetUnit(unit.SpiritRealmLink);
            unit.SpiritRealmLink = 0;
            heroUnit.SpiritRealmLinked = 0;
            unit.RefreshSpiritRealmLink();
            unit.RefreshGrow();
            return await ResponseUtil.SuccessTask();
        }
    }
}
