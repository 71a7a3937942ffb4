/*
 * Zone ranking of type T1019_HeroSpirit with period 99, so it uses App.Config.CrossServer and
 * takes part in MergeAsync.
 */
using System;
using ETModel;

namespace ETHotfix
{
    class ZoneRankingHeroSpirit: AZoneRankHandler
    {
        public override int Type => RankType.T1019_HeroSpirit;
        protected override int Period => 99;
    }
}
