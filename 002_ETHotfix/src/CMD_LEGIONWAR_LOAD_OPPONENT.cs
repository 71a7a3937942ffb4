/*
 * Routes message 6902 to LegionWarComponentSystem.CMD_LEGIONWAR_LOAD_OPPONENT with the shared
 * LegionWarComponent, the role and unchanged arguments.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LEGIONWAR_LOAD_OPPONENT : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return 6902;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionWarComponentSystem.CMD_LEGIONWAR_LOAD_OPPONENT(SingleComponent<LegionWarComponent>.Instance, role, args);
        }
    }
}
