/*
 * Sets which dress a unit id wears. Index 0 needs no dress config; any other index must name a
 * dress the player owns. The choice is saved on the profile, and if the current team holds that
 * unit, its dress is refreshed.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_UNIT_DRESS : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)OperatorCode.CMD_UNIT_DRESS; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int unitId = args.QueryInt("unitId");
            UnitConfig unitIdConfig = UnitConfigCategory.Instance.Get(unitId);
            if (unitIdConfig == null || !UnitDressConfigCategory.Instance.IsHaveDress(unitId))
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
            }
            int index = args.QueryInt("index");
            UnitDressConfig dress = UnitDressConfigCategory.Instance.GetUnitDress(unitId, index);
            // Index 0 skips both dress checks, so it is accepted even with no matching dress
            // config.
            if(dress == null && index != 0)
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
            }
            // dress is not null here, because a null dress with a nonzero index was already
            // rejected.
            if(index != 0 && !player.Profile.GetHaveDress(dress.SaveKey))
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
            }
            player.Profile.SetDress(unitId, index);
            var teamEns = player.GetTeam();
            if (teamEns != null)
            {
                // Only the team's unit found by this unit id is refreshed.
                var unitEns = teamEns.GetUnitByUnitId(unitId);
                if (unitEns != null)
                {
                    unitEns.RefreshDress();
                }
            }
            return ResponseUtil.Success;
        }
    }
}
