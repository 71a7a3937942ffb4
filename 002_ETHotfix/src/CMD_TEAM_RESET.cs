/*
 * Removes every unit from a team. A team whose LinkTeam is above zero is resolved to the team it
 * links to, and that team is the one cleared. Afterwards each team in the cleared team's
 * LinkedList gets a refresh message, the requested team's link is reapplied, and void-clash
 * lineups are saved.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary> 重置 </summary>
    public class CMD_TEAM_RESET : RoleCommand
    {
        public override ushort GetMsgID() => 3005;

  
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
            // showTeam keeps the requested team for the link reapply and the save, while team may
            // be redirected to the linked team.
            int linkTeam = showTeam.LinkTeam;
            if (linkTeam > 0)
            {
                team = player.GetTeam(linkTeam);
                if (team == null)
                {
                    return ResponseUtil.CommonError("Data_Error");
                }
            }
          
            // An empty team fails with an empty error key.
            if (team.IsEmpty())
            {
                return ResponseUtil.CommonError("");
            }
            team.UnitDown();
            
            if (team.LinkedList != null)
            {
                foreach (int num in team.LinkedList)
                {
                    TeamEns linkTeamEns = player.GetTeam(num);
                    if (linkTeamEns == null)
                    {
                        continue;
                    }
                    // Each listed team that still exists gets an ExtraRefleshTeam message carrying
                    // its team type and its number twice.
                    player.AddExtraMessage((int)S2C.ExtraRefleshTeam, (int)TeamConfig.GetTeamType(linkTeamEns.No),
                        linkTeamEns.No, linkTeamEns.No);
                }
            }

            if (showTeam != team)
            {
                // When a redirect happened, the requested team's link is reapplied with its own
                // current value after the linked team changed.
                showTeam.SetLinkTeam(showTeam.LinkTeam);
            }
            
            // 存储深空对战阵容
            player.TrySaveVoidClashTeams(showTeam.No);
            
            // Success is returned after the unit removal, the refresh messages and the save call
            // have all run.
            DData result = await ResponseUtil.SuccessTask();
            return result;
        }
    }
}
