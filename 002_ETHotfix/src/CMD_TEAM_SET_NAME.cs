/*
 * Renames a team after the new name passes the word filter.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary> 设置名称 </summary>
    public class CMD_TEAM_SET_NAME : RoleCommand
    {
        public override ushort GetMsgID() => 3007;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int teamNo = args.QueryInt("id");
            TeamEns team = player.GetTeam(teamNo);
            // Linked teams cannot be renamed; this differs from the other team commands, which
            // redirect to the linked team.
            if (team == null || team.IsLink())
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            string name = args.QueryString("name");

            // A non-null hint id is the filter's rejection key and is returned as the error, while
            // null means the name passed.
            string hintId = await WordFilterSystem.VerifyTeamName(SingleComponent<WordFilterComponent>.Instance, player, name);
            if (hintId != null)
            {
                return ResponseUtil.CommonError(hintId);
            }
            team.Name = name;
            DData result = await ResponseUtil.SuccessTask();
            return result;
        }
    }
}
