/*
 * Routes message 6903 to LegionWarComponentSystem.CMD_LEGIONWAR_STARTBATTLE with the shared
 * LegionWarComponent, the role and unchanged arguments.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LEGIONWAR_STARTEBATTLE : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return 6903;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionWarComponentSystem.CMD_LEGIONWAR_STARTBATTLE(SingleComponent<LegionWarComponent>.Instance, role, args);
        }
    }
}
