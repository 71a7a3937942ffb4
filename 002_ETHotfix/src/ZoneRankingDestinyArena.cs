using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 铁域争锋: the zone arena's board of a season (its version); a member's score is its place, 1 to 256.
    /// </summary>
    class ZoneRankingDestinyArena : AZoneRankHandler
    {
        public override int Type => RankType.DestinyArena;
        protected override int Period => 98;

        protected override long GetLimitedStartTime(int subType, long time)
        {
            return time;
        }

        // Guessed: place 1 stands first on the board (the arena reads a place as its index), so the sort value is the place negated.
        protected override long BuildSortValue(int subType, long score, long joinTime)
        {
            return -score;
        }

        protected override void ResolveScore(IRankEntry entry, int subType, double sortValue)
        {
            entry.Score = -(long) sortValue;
        }
    }
}
