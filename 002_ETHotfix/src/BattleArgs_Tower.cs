/*
 * Tower battles are limited to 180 seconds and ask for a direct check only on wins at every tenth
 * level.
 */
using ETModel;

namespace ETHotfix
{
    public class BattleArgs_Tower : BaseBattleArgs
    {
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            var isWin = args.QueryBoolean("isWin");
            if (!isWin) return BattleCheckKind.None;
            var cl = args.QueryInt("level");
            // Levels 10 and 20 qualify, while 9 and 11 do not. The client-sent level decides the
            // check, whereas FillData uses the profile's TowerLevel.
            if (cl % 10 != 0) return BattleCheckKind.None;
            return BattleCheckKind.Direct;
        }
        protected override int GetMaxTime() => 180;

        protected override DData FillData(DData battleDb)
        {
            DData data = new DData();
            // The profile's TowerLevel picks the enemy team and is stored both as checklv on the
            // record itself and as lv in the fill.
            var levelConfig = SingleComponent<LevelHelper>.Instance.GetLevel(50000, player.Profile.TowerLevel);
            var team = SingleComponent<LevelHelper>.Instance.GetLevelTeam(levelConfig);
            battleDb.SetData("eteam", team);
            battleDb.SetInt("checklv", player.Profile.TowerLevel);
            data.SetInt("lv", player.Profile.TowerLevel);
            return data;
        }
    }
}
