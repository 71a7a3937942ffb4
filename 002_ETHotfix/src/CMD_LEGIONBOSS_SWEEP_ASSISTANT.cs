/*
 * Handles message 6706 by fighting the legion's current boss difficulty instead of one chosen by
 * the client. It repeats the attempt and boss-alive checks of CMD_LEGIONBOSS_START_BATTLE. It then
 * either runs a verified battle through BalanceBattle or calls LegionSystem's sweep handler.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LEGIONBOSS_SWEEP_ASSISTANT : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return 6706;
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
            var difficulty = legion.Boss.Difficulty;
            // args is passed on to both paths below, so each receives this difficulty under "id".
            args.Add("id", difficulty);
            if(role.Legion.LegionBossTimes >= 2 + role.Legion.LegionBossBuyTimes)
            {
                return ResponseUtil.CommonError("Legion_Boss_No_Times");
            }
            var config = LegionBossConfigCategory.Instance.GetConfig(difficulty);
            if(legion.Boss.BossHp >= config.Hp)
            {
                return ResponseUtil.CommonError("Legion_Boss_Finish");
            }
            // A verified battle is run when the role has no recorded boss damage or its record is
            // for another difficulty; otherwise the sweep handler is called.
            if(role.Legion.LegionBossDamage == 0 || role.Legion.LegionBossDifficulty != difficulty)
            {
                var result = await CMD_LEGIONBOSS_START_BATTLE.BalanceBattle(role, legion, config, difficulty, args);
                return result;   
            }
            var sweepResponse = await LegionSystem.CMD_LEGIONBOSS_SWEEP(SingleComponent<LegionComponent>.Instance, role, args);
            return sweepResponse;
        }
    }
}
