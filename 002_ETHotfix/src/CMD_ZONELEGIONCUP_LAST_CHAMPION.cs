/*
 * Routes message 3558 to LegionCupMatchSystem.CMD_ZONELEGIONCUP_LAST_CHAMPION with the shared
 * LegionCupMatchComponent instance, the role and unchanged arguments.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_ZONELEGIONCUP_LAST_CHAMPION : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 3558;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionCupMatchSystem.CMD_ZONELEGIONCUP_LAST_CHAMPION(SingleComponent<LegionCupMatchComponent>.Instance, role, args);
        }
    }
}
