/*
 * Prepares HeroPoetry battles with logging off and direct checking; the requested level resolves a
 * level config under a fixed chapter id, and that config's team becomes the enemy team in the
 * battle record.
 */
using ETModel;

namespace ETHotfix
{
    [BattleKind(BattleKind.HeroPoetry)]
    public class BattleArgs_HeroPoetry : BaseBattleArgs
    {
        public override bool NeedLog { get => false; }

        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            return BattleCheckKind.Direct;
        }

        protected override int GetMaxTime()
        {
            return 180;
        }

        protected override DData FillData(DData battleDb)
        {
            DData ext = new DData();
            // A missing level defaults to 0; the same value is stored in the extra data and used
            // for the config lookup.
            int level = args.QueryInt("level", 0);
            ext.SetInt("level", level);
            ext.SetInt("cid", args.QueryInt("id"));
            var config =  SingleComponent<LevelHelper>.Instance.GetLevel( 280000, level );
            var idb = SingleComponent<LevelHelper>.Instance.GetLevelTeam(config);            
            battleDb.SetData("eteam", idb);
            return ext;
        }
    }
}
