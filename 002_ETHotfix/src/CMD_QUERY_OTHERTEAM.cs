/*
 * Handles the other-team query: it reads an actor id and a team type from the request, loads that
 * actor's team through the shared PlayerComponent, and returns it under the key "data".
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_QUERY_OTHERTEAM : RoleCommand
    {
        public override ushort GetMsgID() => 3012;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            long actor = args.QueryLong("ActorId");
            TeamType teamType = args.QueryEnum<TeamType>("TeamType");

            DData data = await PlayerComponentSystem.GetPlayerTeam(SingleComponent<PlayerComponent>.Instance, actor, teamType);
            return new DData("data", data);
        }
    }
}
