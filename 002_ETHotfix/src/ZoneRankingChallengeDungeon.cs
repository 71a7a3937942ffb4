/*
 * Zone ranking of type T1018_ChallengeDungeon with period 99, so it uses App.Config.CrossServer
 * and takes part in MergeAsync.
 */
using ETModel;

namespace ETHotfix
{
    class ZoneRankingChallengeDungeon: AZoneRankHandler
    {
        public override int Type => RankType.T1018_ChallengeDungeon;
        protected override int Period => 99;
    }
}
