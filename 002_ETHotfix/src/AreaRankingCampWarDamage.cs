/*
 * Camp-war damage board of type 2064. It stores the raw score, clamped at zero, as the sort value
 * with no join-time part, and reads it back the same way. Reward mail uses a title localized once
 * and a body carrying record.Rank.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 伤害排行
    /// </summary>
    public class AreaRankingCampWarDamage : AreaRankingCampWar
    {
        public override int Type => 2064;

        private static readonly string DamageRankRewardMailTitle = App.ToLocalize(Mail_CampWarDamageRankRewardTitle);
        private const string Mail_CampWarDamageRankRewardTitle = "Mail_CampWarDamageRankRewardTitle";
        private const string Mail_CampWarDamageRankRewardContent = "Mail_CampWarDamageRankRewardContent";

        protected override string GetMailBonusTitle(RankConfig config, RankRecord record, long rankDate, int balanceType)
            => DamageRankRewardMailTitle;

        protected override string GetMailBonusContent(RankConfig config, RankRecord record, long rankDate, int balanceType)
            => App.ToLocalize(Mail_CampWarDamageRankRewardContent,record.Rank);

        /// <summary>
        /// Example: a score of -5 is stored as 0 and a score of 120 as 120. joinTime is ignored.
        /// </summary>
        protected override long BuildSortValue(int subType, long score, long joinTime)
            => System.Math.Max(0L, score);

        /// <summary>
        /// The double is truncated to long before clamping, so 120.9 reads back as 120 and -3.0 as
        /// 0.
        /// </summary>
        protected override void ResolveScore(IRankEntry entry, int subType, double sortValue)
            => entry.Score = System.Math.Max(0L, (long)sortValue);
    }
}
