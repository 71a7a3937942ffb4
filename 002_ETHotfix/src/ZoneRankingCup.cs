/*
 * Zone ranking of type T1009_Cup with period 98. Its rank date comes from the current cup timer's
 * start time, and each rank is rewarded with a mail that has a fixed title and content naming the
 * rank.
 */
using ETModel;

namespace ETHotfix
{
    class ZoneRankingCup : AZoneRankHandler
    {
        public override int Type => RankType.T1009_Cup;
        protected override int Period => 98;

        /// <summary>
        /// Localized once when the handler is built and reused for every reward mail title.
        /// </summary>
        protected string m_RankTitle = App.ToLocalize("Mail_ZoneCupRankTitle");

        protected override long GetDefaultRankDate()
        {
            // The all-server app takes the start time from CupMatchComponent's timer. Any other
            // app uses ZoneCupComponent's timer.
            if(App.AppType.Is(AppType.AllServer))
                return SingleComponent<CupMatchComponent>.Instance.Timer.StartTime;
            return SingleComponent<ZoneCupComponent>.Instance.Timer.StartTime;
        }

        protected override long GetLimitedStartTime(int subType, long time)
        {
            return time;
        }

        protected override bool CheckRule(Role role, int subType, long score, long rankDate, long joinTime)
        {
            return score > 0 && role.IsUnlock(103);
        }

        protected override void ResolveScore(IRankEntry entry, int subType, double sortValue)
        {
            base.ResolveScore(entry, subType, sortValue);
            // The base score is shifted right by 10 bits, which drops its low 10 bits, so a base
            // score of 5120 becomes 5.
            entry.Score >>= 10;
        }

        protected override void Resolve(RankMember member, DData figure)
        {
            base.Resolve(member, figure);
            member.Payload = (int) figure.QueryLong("mpw", 0);
        }

        protected override string GetMailBonusTitle(RankConfig config, RankRecord record, long rankDate, int balanceType)
        {
            return m_RankTitle;
        }

        protected override string GetMailBonusContent(RankConfig config, RankRecord record, long rankDate, int balanceType)
        {
            return App.ToLocalize("Mail_ZoneCupRankContent", record.Rank);
        }
    }
}
