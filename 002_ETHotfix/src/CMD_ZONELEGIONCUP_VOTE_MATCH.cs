/*
 * Routes message 3553 to LegionCupMatchSystem.CMD_ZONELEGIONCUP_VOTE_MATCH with the shared
 * LegionCupMatchComponent, the role and unchanged arguments.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_ZONELEGIONCUP_VOTE_MATCH : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 3553;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionCupMatchSystem.CMD_ZONELEGIONCUP_VOTE_MATCH(SingleComponent<LegionCupMatchComponent>.Instance, role, args);
        }
    }
}
