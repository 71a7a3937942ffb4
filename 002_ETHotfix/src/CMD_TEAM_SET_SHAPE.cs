/*
 * Sets a team's shape, applying it to the linked team when LinkTeam is set. The shape must be
 * unlocked and different from the current one, and the requested team's CheckSetShape must return
 * null. Then the shape is set, the change is logged, the link is reapplied and void-clash lineups
 * are saved.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary> 设置外形 </summary>
    public class CMD_TEAM_SET_SHAPE : RoleCommand
    {
        public override ushort GetMsgID() => 3009;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int teamNo = args.QueryInt("id");
            TeamEns team = player.GetTeam(teamNo);
            if (team == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // 联动队伍
            TeamEns showTeam = team;
            int linkTeam = showTeam.LinkTeam;
            if (linkTeam > 0)
            {
                team = player.GetTeam(linkTeam);
                if (team == null)
                {
                    return ResponseUtil.CommonError("Data_Error");
                }
            }
            
            int shapeId = args.QueryInt("shape");
            // Only shapes unlocked in the player's ShapeContainer can be set.
            if (!player.ShapeContainer.IsShapeUnlock(shapeId))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            
            // Picking the shape already on the team fails with an empty error key, before any rule
            // check.
            if (team.Shape == shapeId)
            {
                return ResponseUtil.CommonError("");
            }
            
            // The rule check runs on the requested team, not the resolved linked one, and a
            // non-null result is the error key.
            string hotFixRule = showTeam.CheckSetShape(shapeId);
            if (hotFixRule != null)
            {
                return ResponseUtil.CommonError(hotFixRule);
            }
            
            team.SetShape(shapeId);
            ShapeEns shapeEns = player.ShapeContainer.Get(shapeId);
            // The change is logged with the shape's current star value.
            DA.LogShape(player, shapeEns, (int)ShapeChangeType.Team, shapeEns.Star);
            
            if (showTeam != team)
            {
                // The requested team's link is reapplied after its linked team's shape changed.
                showTeam.SetLinkTeam(showTeam.LinkTeam);
            }
            
            // 存储深空对战阵容
            player.TrySaveVoidClashTeams(showTeam.No);
            DData result = await ResponseUtil.SuccessTask();
            return result;
        }
    }
}
