/*
 * Answers message 3150 with one match-team entity, looked up by the string "index" in the shared
 * MatchTeamComponent. Whatever MathTeamSystem.Get returns is placed under "entity" as it is, with
 * no check here.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 匹配模块，查询单个队伍
    /// </summary>
    public class CMD_MATCHTEAM_GET : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 3150;
        }
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            MatchTeamComponent matchTeamComponent = SingleComponent<MatchTeamComponent>.Instance;
            string index = args.QueryString("index");
           MatchTeamEntity  entity = MathTeamSystem.Get(matchTeamComponent, index);
            DData scriptJson = new DData();
            scriptJson.Set("entity", entity);
            return scriptJson;
        }
    }
}
