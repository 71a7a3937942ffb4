/*
 * Merges parts of one unit into a higher quality under a single synthesis config, for a
 * client-chosen count. The ceiling comes from GetMaxSynthesCount on the first owned unit of that
 * config's UnitId whose quality equals NeedQulaty. Requests above the ceiling are refused. The
 * main team must exist before PartSyntgesis runs. The reply maps the config id to the count asked
 * for.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_PART_SYNTHESIS : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6852;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (LegacyPartCommandGuard.IsDisabled)
            {
                return ResponseUtil.CommonError(ErrType.Unlock_Function);
            }
            int configId = args.QueryInt("configId");
            int num = args.QueryInt("num");
            var config = PartSyntgesisConfigCategory.Instance.Get(configId);
            if (config == null)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }

            var units = player.UnitContainer.GetUnitList(config.UnitId);
            if (units == null || units.Count == 0)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }

            int maxCount = 0;
            long targetIid = 0;
            //获取该类型下，最有可能合成出多少个
            foreach (var iid in units)
            {
                var unit = player.GetUnit(iid);
                if (unit != null && unit.Quality == config.NeedQulaty)
                {
                    maxCount = PartSyntgesisConfigCategory.Instance.GetMaxSynthesCount(config, iid, player);
                    targetIid = iid;
                    break;
                }
            }

            // With no unit of the needed quality, maxCount stays 0, so any positive num is refused
            // here.
            if (maxCount < num)
            {
                return ResponseUtil.CommonError(ErrType.NotEnough_Item);
            }

            var team = player.Role.GetTeam(TeamType.Main);
            if (team == null)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }
            player.PartSyntgesis(config, num, targetIid, team);
            player.Role.CultivateData.RefreshPartAddtionAttr();
            player.AddExtraMessage(11, 26L);
            DData response = new DData();
            response.SetInt(config.Id.ToString(), num);
            return response;
        }
    }
}
