/*
 * Ten area sub-boards share one abstract base that fixes limited periods, tied ranks, mail text
 * and start-time handling. Each concrete class only picks its enum type and a service id from 51
 * to 60. BuildSubType mixes the proxy's No into the subType, so the same subType yields a
 * different stype on proxies with different No values.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 天赋殿排行榜
    /// </summary>
    public abstract class AreaRankingGodFallChild : AAreaRankHandler
    {
        protected override int Period => (int)PeriodType.Limited;
        /// <summary>
        /// Localized once per instance when it is constructed, and returned unchanged for every
        /// record's mail title.
        /// </summary>
        protected string m_RankTitle = App.ToLocalize("Mail_AreaGodFallRankChildTitle");

        public override bool SupportSameRank => true;

        protected override string GetMailBonusTitle(RankConfig config, RankRecord record, long rankDate, int balanceType)
            => m_RankTitle;

        protected override string GetMailBonusContent(RankConfig config, RankRecord record, long rankDate, int balanceType)
            => App.ToLocalize("Mail_AreaGodFallRankChildContent",record.Rank);

        /// <summary>
        /// Example: a proxy with No 3 and subType 12 gives stype 30012. A subType of 10000 or more
        /// would collide with the next No: No 3 with 10012 gives 40012, the same as No 4 with 12.
        /// </summary>
        public override int BuildSubType(IPlayServiceProxy handler, int subType) => handler.No * 10000 + subType;

        /// <summary>
        /// Start time passes through unchanged, with no check that it is positive.
        /// </summary>
        protected override long GetLimitedStartTime(int subType, long time)
        {
            return time;
        }
    }

    /// <summary>
    /// Service ids follow the class number: Child1 uses 51 and each next class adds one, up to
    /// Child10 with 60.
    /// </summary>
    public class AreaRankingGodFallChild1 : AreaRankingGodFallChild
    {
        public override int Type => (int)RankType.AreaGodFallChild1;

        protected override int Service => 51;
    }
    public class AreaRankingGodFallChild2 : AreaRankingGodFallChild
    {
        public override int Type => (int)RankType.AreaGodFallChild2;

        protected override int Service => 52;
    }
    public class AreaRankingGodFallChild3 : AreaRankingGodFallChild
    {
        public override int Type => (int)RankType.AreaGodFallChild3;

        protected override int Service => 53;
    }
    public class AreaRankingGodFallChild4 : AreaRankingGodFallChild
    {
        public override int Type => (int)RankType.AreaGodFallChild4;

        protected override int Service => 54;
    }
    public class AreaRankingGodFallChild5 : AreaRankingGodFallChild
    {
        public override int Type => (int)RankType.AreaGodFallChild5;

        protected override int Service => 55;
    }
    public class AreaRankingGodFallChild6 : AreaRankingGodFallChild
    {
        public override int Type => (int)RankType.AreaGodFallChild6;

        protected override int Service => 56;
    }
    public class AreaRankingGodFallChild7 : AreaRankingGodFallChild
    {
        public override int Type => (int)RankType.AreaGodFallChild7;

        protected override int Service => 57;
    }
    public class AreaRankingGodFallChild8 : AreaRankingGodFallChild
    {
        public override int Type => (int)RankType.AreaGodFallChild8;

        protected override int Service => 58;
    }
    public class AreaRankingGodFallChild9 : AreaRankingGodFallChild
    {
        public override int Type => (int)RankType.AreaGodFallChild9;

        protected override int Service => 59;
    }
    public class AreaRankingGodFallChild10 : AreaRankingGodFallChild
    {
        public override int Type => (int)RankType.AreaGodFallChild10;

        protected override int Service => 60;
    }
}
