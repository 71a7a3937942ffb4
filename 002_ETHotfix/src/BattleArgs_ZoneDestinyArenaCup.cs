/*
 * Prepares ZoneDestinyArenaCup battles: Battle-check mode, 180 seconds, an enemy team copied from
 * the request, and no extra data. PreCheck is not overridden, so the base check applies.
 */
using ETModel;

namespace ETHotfix
{
    [BattleKind(BattleKind.ZoneDestinyArenaCup)]
    public class BattleArgs_ZoneDestinyArenaCup : BaseBattleArgs
    {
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
