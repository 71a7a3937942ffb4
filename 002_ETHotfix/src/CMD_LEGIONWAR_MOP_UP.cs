/*
 * Routes message 6904 to LegionWarComponentSystem.CMD_LEGIONWAR_MOP_UP with the shared
 * LegionWarComponent, the role and unchanged arguments.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LEGIONWAR_MOP_UP : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return 6904;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionWarComponentSystem.CMD_LEGIONWAR_MOP_UP(SingleComponent<LegionWarComponent>.Instance, role, args);
        }
    }
}
