using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 铁域争锋排行: the destiny arena's board of 256 places on the zone. A member's score is its
    /// place (1 the best), so the board sorts by the place ascending; dated by the arena's season
    /// version, which its callers pass as the rank date.
    /// </summary>
    class ZoneRankingDestinyArena : AZoneRankHandler
    {
        public override int Type => RankType.DestinyArena;
        protected override int Period => TimePeriod.Limited;

        // The store sorts high first, so a place is kept negated (place 1 on top).
        protected override long BuildSortValue(int subType, long score, long joinTime)
        {
            return -score;
        }

        protected override void ResolveScore(IRankEntry entry, int subType, double sortValue)
        {
            entry.Score = -(long) sortValue;
        }

        protected override long GetLimitedStartTime(int subType, long time)
        {
            return time;
        }

        protected override long GetDefaultRankDate()
        {
            // A caller with no date (the cup's) means the arena's current season.
            return SingleComponent<ZoneDestinyArenaComponent>.Instance?.Data?.Profile.Version ?? 0;
        }
    }
}
