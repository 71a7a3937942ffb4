using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 铁域争锋杯赛: the zone's destiny arena cup board of a cup season (its start, the cup's version); its members' scores (GetRankScore).
    /// </summary>
    class ZoneRankingDestinyArenaCup : AZoneRankHandler
    {
        public override int Type => RankType.DestinyArenaCupRank;
        protected override int Period => 98;

        protected override long GetLimitedStartTime(int subType, long time)
        {
            return time;
        }
    }
}
