/*
 * Camp-war kill board of type 2063. Its reward mail title is localized once for the type, and the
 * body is localized per record with record.Rank.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 击杀排行
    /// </summary>
    public class AreaRankingCampWarKill : AreaRankingCampWar
    {
        public override int Type => 2063;

        /// <summary>
        /// Uses the const declared below; consts are compile-time values, so declaration order does
        /// not matter.
        /// </summary>
        private static readonly string KillRankRewardMailTitle = App.ToLocalize(Mail_CampWarKillRankRewardTitle);
        private const string Mail_CampWarKillRankRewardTitle = "Mail_CampWarKillRankRewardTitle";
        private const string Mail_CampWarKillRankRewardContent = "Mail_CampWarKillRankRewardContent";

        protected override string GetMailBonusTitle(RankConfig config, RankRecord record, long rankDate, int balanceType)
            => KillRankRewardMailTitle;

        protected override string GetMailBonusContent(RankConfig config, RankRecord record, long rankDate, int balanceType)
            => App.ToLocalize(Mail_CampWarKillRankRewardContent,record.Rank);
    }
}
