/*
 * Routes message 3552 to LegionCupMatchSystem.CMD_ZONELEGIONCUP_VOTE_LIST with the shared
 * LegionCupMatchComponent, the role and unchanged arguments.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_ZONELEGIONCUP_VOTE_LIST : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 3552;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionCupMatchSystem.CMD_ZONELEGIONCUP_VOTE_LIST(SingleComponent<LegionCupMatchComponent>.Instance, role, args);
        }
    }
}
