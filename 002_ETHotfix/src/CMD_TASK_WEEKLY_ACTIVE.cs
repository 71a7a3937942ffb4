/*
 * Accepts the weekly activity request and answers with the shared success response, without
 * reading arguments or changing any state.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_TASK_WEEKLY_ACTIVE : RoleCommand
    {
        public override ushort GetMsgID() => 6075;
        
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return ResponseUtil.Success;
        }
    }
}
