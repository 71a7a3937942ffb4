/*
 * Rank handler for type 25 with period 99, and no overrides beyond these.
 */
namespace ETHotfix
{
    public class RankingTrialTowerSingle : ARankHandler
    {
        public override int Type => 25;

        protected override int Period => 99;
    }
}
