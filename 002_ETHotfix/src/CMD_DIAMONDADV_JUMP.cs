/*
 * Skips the current Diamond Adventure battle. It requires unlock 123 and an open adventure, and
 * the client's tier, node and seed must match the server state. It then hands off to
 * BattleHelper.StartJumpBattle.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 钻石大冒险-跳过战斗
    /// </summary>
    public class CMD_DIAMONDADV_JUMP : RoleCommand
    {
        public override ushort GetMsgID() => 7506;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlock(123))
                return ResponseUtil.CommonError(ErrType.Data_Error);

            if (!player.IsOpenDiamondAdventure(true))
                return ResponseUtil.CommonError(ErrType.Activity_Over);

            int targetLevel = args.QueryInt("dLv");
            int targetNode = args.QueryInt("dNode");

            // dLv is 1-based, so it must equal Level + 1. dNode must equal InNode.
            if (targetLevel != player.DiamondAdventure.Level + 1)
                return ResponseUtil.CommonError(ErrType.Battle_NotMatch);

            if (targetNode != player.DiamondAdventure.InNode)
                return ResponseUtil.CommonError(ErrType.Battle_NotMatch);

            var config = DiamondAdventureDataConfigCategory.Instance.GetConfig(targetLevel, targetNode);
            if (config == null)
                return ResponseUtil.CommonError(ErrType.Data_Error);

            if (player.DiamondAdventure.State == 1)
                return ResponseUtil.CommonError(ErrType.Data_Error);

            if (config.BattleId == 0)
                return ResponseUtil.CommonError(ErrType.Data_Error);

            long cacheSeed = args.QueryLong("seed");
            var battleType = BattleType.DiamondAdv;
            var currentSeed = player.GetBattleSeed(battleType);
            // The seed must be the one registered when the battle command started this battle. A
            // request without a started battle, or from an older battle, fails here.
            if (cacheSeed != currentSeed)
                return ResponseUtil.CommonError(ErrType.Battle_NotMatch);

            var response = new DData();
            // If StartJumpBattle returns null, the response it filled in is returned instead.
            return await BattleHelper.StartJumpBattle(battleType, player, args, response) ?? response;
        }
    }
}
