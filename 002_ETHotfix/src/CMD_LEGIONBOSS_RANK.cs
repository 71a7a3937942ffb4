/*
 * Routes message 6704 to LegionSystem.CMD_LEGIONBOSS_RANK with the shared LegionComponent
 * instance, the calling role and unchanged arguments.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LEGIONBOSS_RANK : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return 6704;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGIONBOSS_RANK(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }
}
