/*
 * Routes message 3551 to LegionCupMatchSystem.CMD_ZONELEGIONCUP_VOTE with the shared
 * LegionCupMatchComponent, the calling role and unchanged arguments.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_ZONELEGIONCUP_VOTE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 3551;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionCupMatchSystem.CMD_ZONELEGIONCUP_VOTE(SingleComponent<LegionCupMatchComponent>.Instance, role, args);
        }
    }
}
