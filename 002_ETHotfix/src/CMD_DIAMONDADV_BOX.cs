/*
 * Opens the box at the current Diamond Adventure node if CanDiamondAdvEvent reports no error for a
 * box event. It returns the result of DoDiamondAdvBox as the response.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 钻石大冒险-宝箱
    /// </summary>
    public class CMD_DIAMONDADV_BOX : RoleCommand
    {
        public override ushort GetMsgID() => 7504;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var error = player.CanDiamondAdvEvent((int)DiamondAdventureEventType.Box);
            if (error != null)
                return ResponseUtil.CommonError(error);

            return player.DoDiamondAdvBox();
        }
    }
}
