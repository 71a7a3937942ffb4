/*
 * Zone ranking of type T1996_AnniversaryGame with period 98. It stores the raw score as the sort
 * value and reads it back unchanged.
 */
using ETModel;

namespace ETHotfix
{
    public class ZoneRankingAnniversaryGame : ZoneRankingTheme
    {
        public override int Type => RankType.T1996_AnniversaryGame;
        protected override int Period => 98;

        protected override CrossServerConfig GetZoneServer(int subType, long rankDate)
        {
            // The theme is subType divided by ten, so subType 37 gives theme 3. That theme's rank
            // start time for rankDate picks the zone server.
            var theme = subType/10;
            var rank = ThemeComponentSystem.GetRankHandler(SingleComponent<ThemeComponent>.Instance, theme);
            return App.GameServerConfig.GetZoneServer(rank.GetRankStartTime(rankDate));
        }

        protected override long BuildSortValue(int subType, long score, long joinTime)
        {
            return score;
        }

        protected override void ResolveScore(IRankEntry entry, int subType, double sortValue)
        {
            entry.Score = (long) sortValue;
        }
    }
}
