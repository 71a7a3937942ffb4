/*
 * Rank handler for type 26 with period 99, and no overrides beyond these.
 */
namespace ETHotfix
{
    public class RankingTrialTowerAll : ARankHandler
    {
        public override int Type => 26;

        protected override int Period => 99;
    }
}
