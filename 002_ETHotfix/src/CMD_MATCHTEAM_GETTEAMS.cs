/*
 * Answers message 3152 with team data for every key in the "indexs" list, fetched in one
 * MathTeamSystem.GetTeams call on the shared MatchTeamComponent and returned under "teams".
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// 匹配模块，批量查询阵容数据
    /// </summary>
    public class CMD_MATCHTEAM_GETTEAMS : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 3152;
        }
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            MatchTeamComponent matchTeamComponent = SingleComponent<MatchTeamComponent>.Instance;
            List<string> indexs = args.QueryStringList("indexs");
            List<DData> tems = MathTeamSystem.GetTeams(matchTeamComponent, indexs);
            // A null or empty result becomes a common error with an empty message, so a success
            // response never holds an empty "teams" list.
            if (tems==null||tems.Count<=0)
            {
                return ResponseUtil.CommonError("");
            }
            DData scriptJson = new DData();
            scriptJson.Set("teams", tems);
            return scriptJson;
        }
    }
}
