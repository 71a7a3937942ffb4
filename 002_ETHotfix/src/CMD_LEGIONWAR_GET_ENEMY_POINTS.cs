/*
 * Routes message 6901 to LegionWarComponentSystem.CMD_LEGIONWAR_GET_ENEMY_POINTS with the shared
 * LegionWarComponent instance, the role and unchanged arguments.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LEGIONWAR_GET_ENEMY_POINTS : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return 6901;
        }

        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return LegionWarComponentSystem.CMD_LEGIONWAR_GET_ENEMY_POINTS(SingleComponent<LegionWarComponent>.Instance, role, args);
        }
    }
}
