/*
 * Rank handler for type 30 with period 99; unlike the tower rank, its unlock score is
 * WorldTreeLevel unchanged.
 */
namespace ETHotfix
{
    /// <summary>
    /// 世界树
    /// </summary>
    public class RankingWorldTree : ARankHandler
    {
        public override int Type => 30;

        protected override int Period => 99;

        protected override long GetUnlockScore(ETModel.Role role)
        {
            return role.Profile.WorldTreeLevel;
        }
    }
}
