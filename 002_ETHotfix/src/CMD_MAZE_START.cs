/*
 * Refreshes the maze for message 9500 once the maze function is unlocked. While the day start time
 * is below RefreshTime plus 172800, it returns success without changes. Otherwise it awaits
 * MazeInfoExtension.RefreshData and logs the refresh with type 1.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 拉取迷宫
    /// </summary>
    public class CMD_MAZE_START : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9500;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlock(UnlockType.迷宫))
            {
                return ResponseUtil.CommonError(ErrType.Unlock_Function);
            }

            int nowTime = DateMgr.Game.GetDayStartTime();
            if (nowTime < player.MazeInfo.RefreshTime + 172800)
            {
                return ResponseUtil.Success;
            }

            await MazeInfoExtension.RefreshData(player.MazeInfo, player);
            DA.LogMaze(player.Role, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0);
            return ResponseUtil.Success;
        }
    }
}
