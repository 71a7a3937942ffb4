/*
 * Handles message 6700 by checking that the role's legion boss can still be fought at the
 * requested difficulty, then running BalanceBattle. BalanceBattle spends one attempt and registers
 * a LegionBoss battle under a fresh seed. It then verifies the client's battle through
 * BattleHelper.QueryBattle and passes the checked damage to LegionSystem for settlement.
 * CMD_LEGIONBOSS_SWEEP_ASSISTANT calls BalanceBattle after its own checks.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LEGIONBOSS_START_BATTLE : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return 6700;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            if(!role.Legion.IsJoin)
            {
                return ResponseUtil.CommonError();
            }
            var legion = await LegionSystem.GetZoneLegionAsync(SingleComponent<LegionComponent>.Instance, role.Legion.Guid);
            if(legion == null)
            {
                return ResponseUtil.CommonError("Legion_LoadFailed");
            }
            var difficulty = args.QueryInt("id");
            // Only the legion's current difficulty can be fought, and any other id is answered as
            // finished.
            if(legion.Boss.Difficulty != difficulty)
            {
                return ResponseUtil.CommonError("Legion_Boss_Finish");
            }
            // Two attempts are free and each bought attempt adds one; with 1 bought, a role that
            // has already fought 3 times is refused.
            if(role.Legion.LegionBossTimes >= 2 + role.Legion.LegionBossBuyTimes)
            {
                return ResponseUtil.CommonError("Legion_Boss_No_Times");
            }
            var config = LegionBossConfigCategory.Instance.GetConfig(difficulty);
            // BossHp is measured against the configured total, so a value at or above config.Hp
            // leaves nothing to fight.
            if(legion.Boss.BossHp >= config.Hp)
            {
                return ResponseUtil.CommonError("Legion_Boss_Finish");
            }
            var result = await BalanceBattle(role, legion, config, difficulty, args);
            return result;
        }

        public static async ETTask<DData> BalanceBattle(Role role, Legion legion, LegionBossConfig config, int difficulty, DData args)
        {
            // Remaining boss HP before this fight, returned as "hp"; config.Hp 1000 with BossHp
            // 400 gives 600.
            var beforeBossHp = config.Hp - legion.Boss.BossHp;
            // The attempt is counted and the battle registered before verification, and an
            // unsuccessful logDb returns below without undoing either.
            role.Legion.LegionBossTimes ++;
            var seed = IdGenerater.GenerateId();
            role.Player.AddBattle(BattleType.LegionBoss, seed, (DData) null);
            DA.LogLegionBossBegin(role, difficulty);
            var battleType = BattleType.LegionBoss;
            var logDb = await BattleHelper.QueryBattle(battleType, role.Player, args, BattleCheckKind.Battle);
            if(!logDb.IsSuccess())
            {
                return logDb;
            }
            // A missing logDb section or checkDamage value settles as 0 damage.
            var damage = logDb.QueryData("logDb")?.QueryLong("checkDamage") ?? 0;
            role.Player.RemoveBattle(battleType);
            var result = await LegionSystem.CMD_LEGIONBOSS_BALANCE_GAME(SingleComponent<LegionComponent>.Instance, role, difficulty, damage);
            result.Set("seed", seed);
            result.Set("hp", beforeBossHp);
            result.Set("diff", difficulty);
            result.Set("resultDb", logDb.QueryData("resultDb"));
            return result;
        }
    }
}
