/*
 * Raises the dice-map level when the stored exp reaches the next level's Exp. It clears event
 * occupation data, resets the grids for the new level, moves the player to grid 1, records the max
 * level, and posts the new level to the DiceMap ranking. It then starts unlock 25.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_DICEMAP_UPGRADE : RoleCommand
	{
		public override ushort GetMsgID() => 8404;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var level = player.DiceMapInfo.Level;

            // A null config means there is no next level, so the upgrade is refused. Exp is not
            // deducted on success.
            var config = DiceMapLevelConfigCategory.Instance.Get(level + 1);
            // 服务器检查是否满足
            if (config == null || player.DiceMapInfo.Exp < config.Exp)
                return ResponseUtil.CommonError(ErrType.Data_Error);

            player.DiceMapInfo.Level += 1;
            player.DiceMapInfo.EventOccupationData = new DData();

            // 重置格子
            player.DiceMapNodeContainer.ResetLevelUp(player.DiceMapInfo.Level, player.DiceMapNodeContainer.GuardenNum());

            // Every new level starts at grid 1.
            player.DiceMapInfo.PosIndex = 1;
            player.SetRecord(RecordKey.DiceMapMaxLevel, player.DiceMapInfo.Level);

            DA.LogDiceMapUp(player.Role);

            // 上报当前最高等级
            Api.Zone.PostDefaultZone(PlayerRankListType.DiceMap, new DData("player", player.Guid, "score", player.DiceMapInfo.Level));
            // Started with Coroutine and not awaited, so its result does not affect the response.
            SingleComponent<UnlockHelper>.Instance.DoUnlock(player, 25).Coroutine();

            return ResponseUtil.Success;
        }
    }
}
