/*
 * Camp-war attack board of type 2062. Its reward mail title is localized once for the type, and
 * the body is localized per record with record.Rank.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 进攻排行
    /// </summary>
    public class AreaRankingCampWarAttack : AreaRankingCampWar
    {
        public override int Type => 2062;

        /// <summary>
        /// Reading the const declared below is fine, because consts are compile-time values and
        /// field order does not affect them.
        /// </summary>
        private static readonly string AttackRankRewardMailTitle = App.ToLocalize(Mail_CampWarAttackRankRewardTitle);
        private const string Mail_CampWarAttackRankRewardTitle = "Mail_CampWarAttackRankRewardTitle";
        private const string Mail_CampWarAttackRankRewardContent = "Mail_CampWarAttackRankRewardContent";

        protected override string GetMailBonusTitle(RankConfig config, RankRecord record, long rankDate, int balanceType)
            => AttackRankRewardMailTitle;

        protected override string GetMailBonusContent(RankConfig config, RankRecord record, long rankDate, int balanceType)
            => App.ToLocalize(Mail_CampWarAttackRankRewardContent,record.Rank);
    }
}
