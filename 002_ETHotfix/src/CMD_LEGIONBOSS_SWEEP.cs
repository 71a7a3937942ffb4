/*
 * Binds legion message ID 6705 to LegionSystem's boss sweep handler, forwarding the role and
 * arguments with the shared LegionComponent singleton.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LEGIONBOSS_SWEEP : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return 6705;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionSystem.CMD_LEGIONBOSS_SWEEP(SingleComponent<LegionComponent>.Instance, role, args);
        }
    }
}
