/*
 * Raises a unit's skill within a team. The request's team is resolved to its linked team when
 * LinkTeam is set. The unit and the skill config must both exist, and then the skill change is
 * applied to the resolved team and the link is reapplied.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_TEAM_SKILL_UP : RoleCommand
    {
        public override ushort GetMsgID() => 3014;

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

            // The unit is looked up by its instance id from "targetId".
            UnitEns unit = player.GetUnit(args.QueryLong("targetId"));
            if (unit == null)
            {
                return ResponseUtil.CommonError("Unit_NoFound");
            }

            int skillId = args.QueryInt("skillId");
            UnitSkillConfig config = UnitSkillConfigCategory.Instance.Get(skillId);
            if (config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // The skill is raised on the resolved team for the given unit entity.
            team.UnitSkillUp(skillId, unit);
            
            if (showTeam != team)
            {
                // The requested team's link is reapplied after its linked team changed.
                showTeam.SetLinkTeam(showTeam.LinkTeam);
            }

            DData result = await ResponseUtil.SuccessTask();

            return result;
        }
    }
}
