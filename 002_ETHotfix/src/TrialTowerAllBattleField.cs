/*
 * Trial tower battle that keeps all single-tower behaviour but reports its own battle and team
 * types.
 */
using ETModel;

namespace ETHotfix
{
    public class TrialTowerAllBattleField : TrialTowerSingleBattleField
    {
        public override BattleType BattleType => BattleType.TrialTowerAll;
        public override TeamType TeamType => TeamType.TrialTowerAll;
    }
}
