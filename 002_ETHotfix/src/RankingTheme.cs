/*
 * Ranks theme events, where each subType is a theme config id, and the start time, sort value and
 * resolved score all depend on that theme's config. Only positive scores pass the rule check.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 主题
    /// </summary>
    public class RankingTheme : ARankHandler
    {
        public override int Type => 999;

        protected override int Period => 98;

        protected override long GetLimitedStartTime(int subType, long time)
        {
            // The start time comes from the theme component's handler for this subType, not from a
            // fixed period.
            var handler = ThemeComponentSystem.GetRankHandler(SingleComponent<ThemeComponent>.Instance, subType);
            return handler.GetRankDate(time);
        }

        protected override bool CheckRule(Role role, int subType, long score, long rankDate, long joinTime)
        {
            return score > 0;
        }

        protected override long BuildSortValue(int subType, long score, long joinTime)
        {
            var config = ThemesConfigCategory.Instance.Get(subType);
            // Themes flagged NoRankTime sort on the raw score; the others use the base encoding,
            // which ResolveScore undoes.
            if (config.Theme.NoRankTime) return score;
            return base.BuildSortValue(subType, score, joinTime);
        }

        protected override void ResolveScore(IRankEntry entry, int subType, double sortValue)
        {
            var config = ThemesConfigCategory.Instance.Get(subType);
            // Without NoRankTime the score sits above the low 30 bits, e.g. a sort value of (7 <<
            // 30) + 500 resolves to 7.
            var values = config.Theme.NoRankTime ? (long)sortValue : ((long)sortValue) >> 30;

            switch (config.ThemeId)
            {
                case 41:
                case 72:
                case 155:
                    // For themes 41, 72 and 155 the value packs a score and a payload, which
                    // CarnivalCard.ParseScore splits apart.
                    var (score, payload) = CarnivalCard.ParseScore(values);
                    entry.Score = score;
                    entry.Payload = payload;
                    break;
                default:
                    entry.Score = values;
                    break;
            }
        }
    }
}
