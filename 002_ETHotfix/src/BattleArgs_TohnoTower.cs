/*
 * Tohno tower battles ask for a direct check on every win and are limited to 180 seconds. FillData
 * treats the client's no as the difficulty, looks it up under level group 250000, and stores the
 * team it builds as eteam. It records cpt 95000 with the difficulty as lv.
 */
using ETModel;

namespace ETHotfix
{
    /*
 * 东乡监狱-镇狱塔
*/
    public class BattleArgs_TohnoTower : BaseBattleArgs
    {
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            var isWin = args.QueryBoolean("isWin");
            if (!isWin) return BattleCheckKind.None;
            return BattleCheckKind.Direct;
        }

        protected override int GetMaxTime() => 180;

        protected override DData FillData(DData battleDb)
        {
            var examId = args.QueryInt("id");
            var diff = args.QueryInt("no");
            var levelConfig = SingleComponent<LevelHelper>.Instance.GetLevel(250000, diff);
            var team = SingleComponent<LevelHelper>.Instance.GetLevelTeam(levelConfig);
            battleDb.SetData("eteam", team);
            DData data = new DData();
            data.SetInt("cpt", 95000);
            data.SetInt("lv", diff);
            return data;
        }
    }
}
