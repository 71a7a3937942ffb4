/*
 * Answers the open-box request with an error on every call, without reading the arguments or
 * changing the player.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 开物品箱
    /// </summary>
    public class CMD_ITEM_BOX_OPEN : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 4102;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args = null)
        {
            return ResponseUtil.CommonError("");
        }
    }
}
