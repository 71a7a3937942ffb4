/*
 * Race tower battles ask for a direct check and are limited to 180 seconds. FillData builds the
 * enemy team from the level table, sets it as eteam, and records race and level.
 */
using ETModel;

namespace ETHotfix
{
    public class BattleArgs_RaceTower : BaseBattleArgs
    {
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            return BattleCheckKind.Direct;
        }
        protected override int GetMaxTime() => 180;

        protected override DData FillData(DData battleDb)
        {
            int race = args.QueryInt("race");
            int level = args.QueryInt("level");
            // Each race's level group is 1000 above the previous one: race 1 looks up group 56000
            // and race 3 looks up group 58000.
            var levelConfig = SingleComponent<LevelHelper>.Instance.GetLevel(56000 + 1000 * (race - 1), level);
            var team = SingleComponent<LevelHelper>.Instance.GetLevelTeam(levelConfig);
            battleDb.SetData("eteam", team);
            DData data = new DData();
            data.SetInt("race", race);
            data.SetInt("level", level);
            return data;
        }
    }
}
