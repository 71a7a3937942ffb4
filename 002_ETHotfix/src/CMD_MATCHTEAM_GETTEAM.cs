/*
 * Answers message 3151 with the team data for one "index" key. MathTeamSystem.GetTeam builds it
 * from the shared MatchTeamComponent, and SetData stores it under "team"; message 3150 returns the
 * entity itself instead.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 匹配模块，查询单个队伍数据
    /// </summary>
    public class CMD_MATCHTEAM_GETTEAM : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 3151;
        }
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            MatchTeamComponent matchTeamComponent = SingleComponent<MatchTeamComponent>.Instance;
            string index = args.QueryString("index");
            DData data = MathTeamSystem.GetTeam(matchTeamComponent, index);
            DData scriptJson = new DData();
            scriptJson.SetData("team", data);
            return scriptJson;
        }
    }
}
