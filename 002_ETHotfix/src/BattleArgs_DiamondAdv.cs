/*
 * Sets up DiamondAdv battles without logging or result checking; the requested level and node
 * select a DiamondAdventureDataConfig entry whose BattleId becomes the stage number.
 */
using ETModel;

namespace ETHotfix
{
    [BattleKind(BattleKind.DiamondAdv)]
    public class BattleArgs_DiamondAdv : BaseBattleArgs
    {
        public override bool NeedLog { get => false; }

        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            return BattleCheckKind.None;
        }

        protected override int GetMaxTime()
        {
            return 180;
        }

        protected override DData FillData(DData battleDb)
        {
            // A missing dLv or dNode falls back to 0 before the config lookup.
            var level = args.QueryInt("dLv", 0);
            var node = args.QueryInt("dNode", 0);

            DiamondAdventureDataConfig config = DiamondAdventureDataConfigCategory.Instance.GetConfig(level, node);

            var ext = new DData();
            ext.SetInt("dLv", level);
            ext.SetInt("dNode", node);
            // cpt is fixed here and lv comes from the config, so the stage is resolved on the
            // server instead of being read from the request.
            ext.SetInt("cpt", 100000);
            ext.SetInt("lv", config.BattleId);
            return ext;
        }
    }
}
