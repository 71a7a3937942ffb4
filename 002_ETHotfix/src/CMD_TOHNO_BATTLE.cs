/*
 * Starts a Tohno level battle. The level must exist and be unlocked, and the daily count must be
 * under 10. A new seed is registered with AddBattle and returned to the client.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_TOHNO_BATTLE : RoleCommand
    {
        public override ushort GetMsgID() => (ushort)MSGID.TOHNO_BATTLE;
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int id = args.QueryInt("id");

            TohnoLevelConfig levelConfig = TohnoLevelConfigCategory.Instance.Get(id);
            if (levelConfig == null)
            {
                return ResponseUtil.CommonError("Battle_NotMatch");
            }

            if (!TohnoLevelConfigCategory.Instance.IsUnlock(player, levelConfig))
            {
                return ResponseUtil.CommonError("Battle_NotMatch");
            }
            // TohnoBattleCount is raised in CMD_TOHNO_BATTLE_OVER on a loss or a failed
            // verification, so only those attempts count toward this limit.
            if (player.Daily.TohnoBattleCount >= 10)
            {
                return ResponseUtil.CommonError("");
            }

            //下发战斗随机种子
            long seed = IdGenerater.GenerateId();

            BattleType type = BattleType.Tohno;
            // The registered seed is what CMD_TOHNO_BATTLE_JUMP compares against with
            // GetBattleSeed.
            player.AddBattle(type, seed, TeamType.Main, true);

            return new DData("seed", seed);
        }
    }
}
