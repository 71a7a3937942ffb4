/*
 * Routes message 3554 to LegionCupMatchSystem.CMD_ZONELEGIONCUP_LOAD_GROUPS with the shared
 * LegionCupMatchComponent, the role and unchanged arguments.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_ZONELEGIONCUP_LOAD_GROUPS : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 3554;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionCupMatchSystem.CMD_ZONELEGIONCUP_LOAD_GROUPS(SingleComponent<LegionCupMatchComponent>.Instance, role, args);
        }
    }
}
