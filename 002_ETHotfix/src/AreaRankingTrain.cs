/*
 * Area board for the AreaTrain enum type with daily periods. Its service is chosen by subType
 * because Service is 0. Reward mail uses a per-instance title and a body localized with
 * record.Rank.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 战技排行榜
    /// </summary>
    public class AreaRankingTrain : AAreaRankHandler
    {
        public override int Type => (int)RankType.AreaTrain;

        protected override int Service => 0;
        protected override int Period => (int)PeriodType.Daily;
        protected string m_RankTitle = App.ToLocalize("Mail_AreaTrainRankTitle");

        protected override string GetMailBonusTitle(RankConfig config, RankRecord record, long rankDate, int balanceType)
            => m_RankTitle;

        protected override string GetMailBonusContent(RankConfig config, RankRecord record, long rankDate, int balanceType)
            => App.ToLocalize("Mail_AreaTrainRankContent",record.Rank);
    }
}
