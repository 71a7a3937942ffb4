/*
 * Zone ranking of type T1017_DailyBoss with period 98. The sort value is the raw score, and the
 * rank date is the boss component's Version.
 */
using System;
using ETModel;

namespace ETHotfix
{
    class ZoneRankingDailyBoss: AZoneRankHandler
    {
        public override int Type => RankType.T1017_DailyBoss;
        protected override int Period => 98;

        protected string m_RankTitle = App.ToLocalize("Mail_ZoneDailyBosslyTitle");

        protected override long BuildSortValue(int subType, long score, long joinTime)
        {
            return score;
        }

        protected override void ResolveScore(IRankEntry entry, int subType, double sortValue)
        {
            entry.Score = (long) sortValue;
        }

        protected override long GetLimitedStartTime(int subType, long time)
        {
            return time;
        }

        protected override long GetDefaultRankDate()
        {
            // The all-server app reads DailyBossComponent.Version, and other apps read
            // ZoneDailyBossComponent.Version.
            if (App.AppType.Is(AppType.AllServer))
                return SingleComponent<DailyBossComponent>.Instance.Version;
            return SingleComponent<ZoneDailyBossComponent>.Instance.Version;
        }

        protected override bool CheckRule(Role role, int subType, long score, long rankDate, long joinTime)
        {
            // Only a positive score is required. Unlike the base rule, there is no zone-support or
            // unlock check.
            return score > 0;
        }

        protected override string GetMailBonusTitle(RankConfig config, RankRecord record, long rankDate, int balanceType)
        {
            return m_RankTitle;
        }

        protected override string GetMailBonusContent(RankConfig config, RankRecord record, long rankDate, int balanceType)
        {
            var bossIndex = DailyBossConfig.GetBossIndex(rankDate);
            // The content key ends in the boss index plus one, so index 0 selects
            // Mail_ZoneDailyBosslyContent1. The rank is passed into the localized text.
            return App.ToLocalize($"Mail_ZoneDailyBosslyContent{bossIndex+1}", record.Rank);
        }
    }
}
