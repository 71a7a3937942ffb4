/*
 * Saves the "l" data sent by the client as the player's QuickUpLike profile setting. If "l" is
 * missing or empty, the stored value is left as it was, and the reply is still success.
 */
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public class CMD_SET_QUICK_UP_LIKE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return RoleMsg.ID_SET_QUICK_UP_LIKE;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData data = args.QueryData("l");
            if (data == null || data.Count <= 0)
            {
                return ResponseUtil.Success;
            }
            
            player.Profile.QuickUpLike = data;
            
            return ResponseUtil.Success;
        }
    }
}
