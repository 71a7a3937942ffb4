/*
 * Configures BossRelay battles: logging off, a 50-second limit, direct checking, and extra data
 * copied from the request without touching the battle record.
 */
using ETModel;

namespace ETHotfix
{
    [BattleKind(BattleKind.BossRelay)]
    public class BattleArgs_BossRelay : BaseBattleArgs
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
            return 50;
        }

        protected override DData FillData(DData battleDb)
        {
            // level and boss fall back to 0 when absent, while theme and step are read without an
            // explicit fallback.
            return new DData()
                .SetInt("level", args.QueryInt("level", 0))
                .SetInt("boss", args.QueryInt("boss", 0))
                .SetInt("theme", args.QueryInt("theme"))
                .SetInt("step" , args.QueryInt("step"));
        }
    }
}
