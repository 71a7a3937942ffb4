/*
 * Rank handler for type 21 with period 99, using ARankHandler defaults throughout.
 */
namespace ETHotfix
{
    /// <summary>
    /// 远北
    /// </summary>
    public class RankingTohno : ARankHandler
    {
        public override int Type => 21;

        protected override int Period => 99;
    }
}
