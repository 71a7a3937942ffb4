/*
 * Routes message 6702 to LegionSystem.CMD_LEGIONBOSS_ACHIEVE with the shared LegionComponent
 * instance, the calling role and unchanged arguments.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LEGIONBOSS_ACHIEVE : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return 6702;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGIONBOSS_ACHIEVE(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }
}
