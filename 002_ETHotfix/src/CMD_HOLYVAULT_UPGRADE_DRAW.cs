/*
 * Raises the holy vault draw level by one once the player's difficulty and level have passed the
 * requirement stored on the next draw level config.
 */
using ETModel;
using MongoDB.Driver;

namespace ETHotfix
{
    /// <summary>
    /// 圣物宝库：升级奖池
    /// </summary>
    public class CMD_HOLYVAULT_UPGRADE_DRAW : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9304;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args = null)
        {
            // 检查解锁
            if (!player.IsUnlock((int)UnlockID.HolyVault))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }

            // The config for DrawLevel + 1 holds the requirement; null means there is no higher
            // draw level, so the request fails.
            var currentDrawConfig = HolyVaultDrawLevelConfigCategory.Instance.Get(player.Role.HolyVaultInfo.DrawLevel + 1);
            if (currentDrawConfig == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            if (player.Role.HolyVaultInfo.Difficulty < currentDrawConfig.Difficulty)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // Progress must be strictly past the required point: with required difficulty 2 and
            // level 5, a player at 2/5 is refused, while 2/6 or 3/1 passes.
            if (player.Role.HolyVaultInfo.Difficulty == currentDrawConfig.Difficulty && player.Role.HolyVaultInfo.Level <= currentDrawConfig.Level)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            player.Role.HolyVaultInfo.DrawLevel++;

            return await ResponseUtil.SuccessTask();
        }
    }
}
