/*
 * Prepares LegionCup battles in Battle-check mode. The enemy team comes from the request, and the
 * extra data carries two win counts plus whichever team caches were sent.
 */
using ETModel;

namespace ETHotfix
{
    [BattleKind(BattleKind.LegionCup)]
    public class BattleArgs_LegionCup : BaseBattleArgs
    {
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            return BattleCheckKind.Battle;
        }

        protected override int GetMaxTime()
        {
            return 180;
        }

        protected override DData FillData(DData battleDb)
        {
            battleDb.SetData("eteam", args.QueryData("eteam"));

            var ext = new DData();
            ext.SetInt("win1", args.QueryInt("win1"));
            ext.SetInt("win2", args.QueryInt("win2"));
            // Each cache is copied only when its key is present, so an absent cache leaves no
            // entry in the extra data.
            if (args.ContainsKey("teamcache"))
            {
                ext.Set("teamcache", args.QueryData("teamcache"));
            }
            if (args.ContainsKey("eteamcache"))
            {
                ext.Set("eteamcache", args.QueryData("eteamcache"));
            }
            return ext;
        }
    }
}
