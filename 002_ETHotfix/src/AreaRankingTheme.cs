/*
 * Area board for theme rankings on service 2, where the subType is a theme id. It is sent as stype
 * unchanged and selects the theme config, which decides whether the sort value carries a time
 * part.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 皮肤时装排行
    /// </summary>
    public class AreaRankingTheme : AAreaRankHandler
    {
        public override int Type => (int)RankType.AreaThemeRank;

        protected override int Service => 2;
        protected override int Period => (int)PeriodType.Limited;

        public override int BuildSubType(IPlayServiceProxy handler, int subType) => subType;

        protected override bool CheckRule(Role role, int subType, long score, long rankDate, long joinTime) => score > 0;

        protected override long GetLimitedStartTime(int subType, long time)
        {
            return time;
        }

        /// <summary>
        /// Themes flagged NoRankTime store the bare score, and all other themes use the base
        /// encoding.
        /// </summary>
        protected override long BuildSortValue(int subType, long score, long joinTime)
        {
            var config = ThemesConfigCategory.Instance.Get(subType);
            if (config.Theme.NoRankTime)
                return score;
            return base.BuildSortValue(subType, score, joinTime);
        }

        protected override void ResolveScore(IRankEntry entry, int subType, double sortValue)
        {
            var config = ThemesConfigCategory.Instance.Get(subType);
            // The two branches mirror BuildSortValue. Example: a timed sort value of 5 << 30 plus
            // any lower 30 bits reads back as 5.
            var score = config.Theme.NoRankTime ? (long)sortValue : (long)sortValue >> 30;
            entry.Score = score;
        }
    }
}
