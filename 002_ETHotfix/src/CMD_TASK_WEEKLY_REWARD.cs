/*
 * Answers the weekly reward request with a new empty DData, without reading arguments or touching
 * player state.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_TASK_WEEKLY_REWARD : RoleCommand
    {
        public override ushort GetMsgID() => 6074;
        
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData data = new DData();
            
            return data;
        }
    }
}
