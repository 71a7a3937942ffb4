/*
 * Builds VoidClash extra data with direct checking and a 180-second cap; the battle record is left
 * as is.
 */
using ETModel;

namespace ETHotfix
{
    [BattleKind(BattleKind.VoidClash)]
    public class BattleArgs_VoidClash : BaseBattleArgs
    {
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
            // All five values are copied from the request without explicit fallbacks, with chapter
            // renamed to cpt.
            ext.SetInt("bossIndex", args.QueryInt("bossIndex"));
            ext.SetInt("baseIndex", args.QueryInt("baseIndex"));
            ext.SetInt("Theme", args.QueryInt("Theme")); 
            ext.SetInt("cpt", args.QueryInt("chapter"));
            ext.SetInt("lv", args.QueryInt("lv"));
            return ext;
        }
    }
}
