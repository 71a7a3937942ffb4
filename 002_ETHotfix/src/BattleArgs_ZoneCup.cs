/*
 * Prepares ZoneCup battles in Battle-check mode with 180 seconds; the enemy team is copied from
 * the request into the battle record, and FillData returns null.
 */
using ETModel;

namespace ETHotfix
{
    [BattleKind(BattleKind.ZoneCup)]
    public class BattleArgs_ZoneCup : BaseBattleArgs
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
            return null;
        }
    }
}
