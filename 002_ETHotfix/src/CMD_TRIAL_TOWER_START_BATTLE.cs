/*
 * Starts a trial tower battle. It checks that today's mode allows s and that level is the stored
 * storey, then registers the battle with a fresh seed and the matching team type. It clears old
 * hook battles and returns the seed, which CMD_TRIAL_TOWER_BALANCE_GAME later settles.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_TRIAL_TOWER_START_BATTLE : RoleCommand
    {
        public override ushort GetMsgID() => 8500;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int level = args.QueryInt("level");
            bool s = args.QueryBoolean("s");

            // A day type of 0 allows only single mode (s true) and 1 allows only all mode. A
            // mismatch returns TrialTower_DailyChange.
            if (TrialTowerExtension.GetTodayType() != (!s ? 1 : 0))
                return ResponseUtil.CommonError("TrialTower_DailyChange");

            if (player.TrialTowerInfo.GetStorey(s) != level)
                return ResponseUtil.CommonError("Battle_NotMatch");

            long seed = IdGenerater.GenerateId();


            BattleType type = s ? BattleType.TrialTowerSingle : BattleType.TrialTowerAll;

            player.AddBattle(type, seed, s ? TeamType.TrialTowerSingle : TeamType.TrialTowerAll);

            player.HookBattles.Get((int)type)?.Clear();

            return new DData { { "seed", seed } };


        }
    }
}
