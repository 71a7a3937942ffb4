/*
 * Theme hero PVP battles record the same fill fields as ThemeHero battles and likewise never ask
 * for a check. They also place an enemy team on the record.
 */
using ETModel;

namespace ETHotfix
{
    public class BattleArgs_ThemeHeroPVP : BaseBattleArgs
    {
        public override bool NeedLog => false;
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            return BattleCheckKind.None;
        }
        
        protected override int GetMaxTime() => 180;

        protected override DData FillData(DData battleDb)
        {
            int id = args.QueryInt("id");
            int no = args.QueryInt("no");
            Theme theme = player.Role.GetTheme(id);

            DData db = new DData();
            db.SetInt("cpt", player.Profile.BattleChapter);
            db.SetInt("lv", no);
            db.SetInt("tId", id);
            db.SetInt("tNo", no);
            db.SetInt("pv", theme.ProgValue);

            var themeConfig = ThemesConfigCategory.Instance.Get(id);
            // The stage number no selects a config in the theme's chapter category. That config's
            // PvpId is looked up under level group 260000 and turned into the team stored as
            // eteam.
            var config = themeConfig.GetCategory2<ThemeChapterConfigCategory>().GetConfig(no);
            var levelConfig = SingleComponent<LevelHelper>.Instance.GetLevel(260000, config.PvpId);
            var team = SingleComponent<LevelHelper>.Instance.GetLevelTeam(levelConfig);
            battleDb.SetData("eteam", team);

            return db;
        }
    }
}
