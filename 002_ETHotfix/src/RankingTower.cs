/*
 * Rank handler for type 8 with period 99; its unlock score is TowerLevel minus one, so TowerLevel
 * 1 gives 0.
 */
namespace ETHotfix
{
    /// <summary>
    /// 心灵回廊
    /// </summary>
    public class RankingTower : ARankHandler
    {
        public override int Type => 8;

        protected override int Period => 99;

        protected override long GetUnlockScore(ETModel.Role role)
        {
            return role.Profile.TowerLevel - 1;
        }
    }
}
