/*
 * Tohno battles are limited to 180 seconds and ask for a direct check only on certain wins.
 * FillData takes the first battle of the level config chosen by the client's id and stores that
 * level's team as eteam. It records the same battle as lv, with a fixed cpt of 95000.
 */
using ETModel;

namespace ETHotfix
{
    /*
* 东乡监狱
*/
    public class BattleArgs_Tohno : BaseBattleArgs
    {
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            var isWin = args.QueryBoolean("isWin");
            if (!isWin) return BattleCheckKind.None;
            var subId = args.QueryInt("subId");
            // Every sixth sub-stage is checked: a win at subId 6 or 12 is checked, while 5 or 7 is
            // not. A subId of 0 also passes this test.
            if (subId % 6 != 0) return BattleCheckKind.None;
            return BattleCheckKind.Direct;
        }

        protected override int GetMaxTime() => 180;

        protected override DData FillData(DData battleDb)
        {
            var id = args.QueryInt("id");
            var tohnoLevelConfigCategory = TohnoLevelConfigCategory.Instance.Get(id);
            var levelConfig = SingleComponent<LevelHelper>.Instance.GetLevel(95000, tohnoLevelConfigCategory.Battles[0]);
            var team = SingleComponent<LevelHelper>.Instance.GetLevelTeam(levelConfig);
            battleDb.SetData("eteam", team);
            DData data = new DData();
            data.SetInt("cpt", 95000);
            data.SetInt("lv", tohnoLevelConfigCategory.Battles[0]);
            return data;
        }
    }
}
