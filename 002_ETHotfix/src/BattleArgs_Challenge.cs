/*
 * Builds extra data for Challenge battles, checked directly within 180 seconds; the battle record
 * is not modified.
 */
using ETModel;

namespace ETHotfix
{
    [BattleKind(BattleKind.Challenge)]
    public class BattleArgs_Challenge : BaseBattleArgs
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
            // The request keys chapter and level are stored under the shorter keys cpt and lv.
            ext.SetInt("cpt", args.QueryInt("chapter"));
            ext.SetInt("lv", args.QueryInt("level"));

            return ext;
        }
    }
}
