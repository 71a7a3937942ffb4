/*
 * Routes message 3560 to LegionCupMatchSystem.CMD_ZONELEGIONCUP_GET_TEAM with the shared
 * LegionCupMatchComponent, the role and unchanged arguments.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_ZONELEGIONCUP_GET_TEAM : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 3560;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionCupMatchSystem.CMD_ZONELEGIONCUP_GET_TEAM(SingleComponent<LegionCupMatchComponent>.Instance, role, args);
        }
    }
}
