/*
 * Runs every synthesis config for the selected config's unit up to and including the selected id.
 * Each one synthesizes as many as GetMaxSynthesCount allows, on the first owned unit of the
 * config's needed quality. Configs are taken in the order GetConfigs returns them. Attribute
 * refresh and the extra message are sent once after the loop.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_PART_SYNTHESIS_AUTO : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6853;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (LegacyPartCommandGuard.IsDisabled)
            {
                return ResponseUtil.CommonError(ErrType.Unlock_Function);
            }
            int cellId = args.QueryInt("configId");
            var cell = PartSyntgesisConfigCategory.Instance.Get(cellId);
            if (cell == null)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }

            var team = player.Role.GetTeam(TeamType.Main);
            if (team == null)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }
            var queryConfigs = PartSyntgesisConfigCategory.Instance.GetConfigs(cell.UnitId);
            int maxCount = 0;
            foreach (var query in queryConfigs)
            {
                // The loop stops at the first config whose Id is above the requested one. Lower
                // tiers are merged first, so their output can feed the higher ones.
                if (query.Id > cellId)
                {
                    break;
                }
                var units = player.UnitContainer.GetUnitList(cell.UnitId);
                if (units == null || units.Count == 0)
                {
                    continue;
                }
                long targetIid = 0;
                foreach (var iid in units)
                {
                    var unit = player.GetUnit(iid);
                    if (unit != null && unit.Quality == query.NeedQulaty)
                    {
                        maxCount = PartSyntgesisConfigCategory.Instance.GetMaxSynthesCount(query, iid, player);
                        targetIid = iid;
                        break;
                    }
                }

                if (maxCount > 0)
                {
                    player.PartSyntgesis(query, maxCount, targetIid, team);
                }
            }

            player.Role.CultivateData.RefreshPartAddtionAttr();
            player.AddExtraMessage(11, 26L);
            var response = new DData();
            // The reply holds maxCount as it stands after the loop, keyed by the requested config
            // id.
            response.SetInt(cell.Id.ToString(), maxCount);
            return response;
        }
    }
}
