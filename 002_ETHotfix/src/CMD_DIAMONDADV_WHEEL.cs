/*
 * Spins the wheel at the current Diamond Adventure node if CanDiamondAdvEvent reports no error for
 * a wheel event. It returns the result of DoDiamondAdvWheel.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 钻石大冒险-轮盘
    /// </summary>
    public class CMD_DIAMONDADV_WHEEL : RoleCommand
    {
        public override ushort GetMsgID() => 7503;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var error = player.CanDiamondAdvEvent((int)DiamondAdventureEventType.Wheel);
            if (error != null)
                return ResponseUtil.CommonError(error);

            return player.DoDiamondAdvWheel();
        }
    }
}
