/*
 * Routes message 6703 to LegionSystem.CMD_LEGIONBOSS_BUY with the shared LegionComponent instance,
 * the calling role and unchanged arguments.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LEGIONBOSS_BUY : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return 6703;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGIONBOSS_BUY(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }
}
