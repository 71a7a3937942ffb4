/*
 * Routes message 6906 to LegionWarComponentSystem.CMD_LEGIONWAR_GET_BATTLE_LIST with the shared
 * LegionWarComponent, the role and unchanged arguments.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LEGIONWAR_GET_BATTLE_LIST : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return 6906;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionWarComponentSystem.CMD_LEGIONWAR_GET_BATTLE_LIST(SingleComponent<LegionWarComponent>.Instance, role, args);
        }
    }
}
