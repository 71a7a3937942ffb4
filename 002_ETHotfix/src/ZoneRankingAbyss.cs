/*
 * Zone ranking of type T1012_Abyss with period 2, whose unlock score is the role's abyss score, or
 * 0 without abyss info.
 */
using ETModel;

namespace ETHotfix
{
    class ZoneRankingAbyss: AZoneRankHandler
    {
        public override int Type => RankType.T1012_Abyss;
        protected override int Period => 2;
        protected override long GetUnlockScore(Role role)
        {
            return role.AbyssInfo?.Score ?? 0;
        }
    }
}
