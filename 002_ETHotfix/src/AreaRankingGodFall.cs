/*
 * Area board for the AreaGodFall enum type, with limited periods and tied ranks allowed. Its mail
 * title is localized per instance and its body with record.Rank.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 天赋殿排行榜
    /// </summary>
    public class AreaRankingGodFall : AAreaRankHandler
    {
        public override int Type => (int)RankType.AreaGodFall;

        /// <summary>
        /// A value of 0 makes GetServiceProxy use the subType as the service id.
        /// </summary>
        protected override int Service => 0;
        protected override int Period => (int)PeriodType.Limited;
        protected string m_RankTitle = App.ToLocalize("Mail_AreaGodFallRankTitle");

        public override bool SupportSameRank => true;

        protected override string GetMailBonusTitle(RankConfig config, RankRecord record, long rankDate, int balanceType)
            => m_RankTitle;

        protected override string GetMailBonusContent(RankConfig config, RankRecord record, long rankDate, int balanceType)
            => App.ToLocalize("Mail_AreaGodFallRankContent",record.Rank);

        /// <summary>
        /// The given start time is accepted unchanged, with no range check.
        /// </summary>
        protected override long GetLimitedStartTime(int subType, long time)
        {
            return time;
        }
    }
}
