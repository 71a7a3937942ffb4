/*
 * Rank handler for type 27 with period 1; everything else comes from ARankHandler.
 */
namespace ETHotfix
{
    /// <summary>
    /// 荒墟
    /// </summary>
    public class RankingRemnant : ARankHandler
    {
        public override int Type => 27;

        protected override int Period => 1;
    }
}
