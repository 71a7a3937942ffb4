/*
 * Handles message 8503 by reading nothing, changing nothing and always returning success.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_TRIAL_TOWER_JUMP : RoleCommand
    {
        public override ushort GetMsgID() => 8503;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return ResponseUtil.Success;
        }
    }
}
