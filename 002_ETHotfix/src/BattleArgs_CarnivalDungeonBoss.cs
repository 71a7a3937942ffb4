/*
 * Carnival dungeon boss fights report NeedLog false, ask for a direct check and are limited to 90
 * seconds. FillData reads the activity chosen by the client's id and records its ID, its ProgValue
 * as degree and its ProgValue2 as lv, the boss from its config's RefConfig, and the damage the
 * client reports.
 */
using ETModel;

namespace ETHotfix
{
    public class BattleArgs_CarnivalDungeonBoss : BaseBattleArgs
    {
        public override bool NeedLog => false;
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            return BattleCheckKind.Direct;
        }

        protected override int GetMaxTime() => 90;

        protected override DData FillData(DData battleDb)
        {
            var themeActivity = player.Role.GetTheme<CarnivalDungeon>(args.QueryInt("id"));
            DData db = new DData();
            db.SetInt("tId", themeActivity.ID);
            db.SetInt("degree", themeActivity.ProgValue);
            db.SetInt("lv", themeActivity.ProgValue2);
            db.SetInt("boss", themeActivity.GetConfig().RefConfig);
            db.SetLong("damage", args.QueryLong("damage"));
            return db;
        }
    }
}
