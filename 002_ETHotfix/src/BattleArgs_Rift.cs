/*
 * Builds Rift extra data with logging off and direct checking; the battle record is not touched.
 */
using ETModel;

namespace ETHotfix
{
    [BattleKind(BattleKind.Rift)]
    public class BattleArgs_Rift : BaseBattleArgs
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
            var ext = new DData();
            ext.SetInt("riftlv", args.QueryInt("riftlv", 0));
            ext.SetInt("cpt", 270000);
            // lv is step plus one, so step 0 gives lv 1, and a missing step also gives lv 1.
            ext.SetInt("lv", args.QueryInt("step", 0) + 1);
            return ext;
        }
    }
}
