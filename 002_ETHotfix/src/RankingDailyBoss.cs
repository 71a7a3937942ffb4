/*
 * Limited-period boss ranking of type 18, dated by the DailyBossComponent version rather than by
 * calendar time. Scores are stored raw, with no join-time tiebreak. Rewards use the config's plain
 * bonus category, a fixed mail title, and content chosen by boss index. After each bonus, the
 * player is pushed a refresh.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 讨伐之灾排行
	/// </summary>
	public class RankingDailyBoss : ARankHandler {

		public override int Type => 18;
		protected override int Period => TimePeriod.Limited;

		/// <summary>
		/// Stores the raw score, and ResolveScore below reads it back unchanged; the two overrides
		/// must stay paired.
		/// </summary>
		protected override long BuildSortValue(int subType, long score, long joinTime) {
			return score;
		}

		protected override void ResolveScore(IRankEntry entry, int subType, double sortValue) {
			entry.Score = (Int64)sortValue;
		}

		/// <summary>
		/// Returns the time unchanged, so the key date is the caller's date or the default version
		/// value itself.
		/// </summary>
		protected override long GetLimitedStartTime(int subType, long time) {
			return time;
		}

		/// <summary>
		/// Used when no date is given, so the current boss version selects the key.
		/// </summary>
		protected override long GetDefaultRankDate() {
			return SingleComponent<DailyBossComponent>.Instance.Version;
		}

		protected override bool CheckRule(Role role, int subType, long score, long rankDate, long joinTime) {
			return score > 0;
		}

		protected override void SendRankBonus(RankConfig config, RankBonusConfig bonusConfig, RankRecord record, long rankDate, long bonusTime, int balanceType) {
			// Runs the base bonus first, then pushes PushDaliyBossPlayerRefresh to the player,
			// with bonusTime as p1 and balanceType as p3.
			base.SendRankBonus(config, bonusConfig, record, rankDate, bonusTime, balanceType);

			//下发讨伐之灾刷新
			Api.Player.Push(record.Guid, "PushDaliyBossPlayerRefresh", new DData("p1", bonusTime, "p3", balanceType));
		}
		protected override RankBonusConfigCategory GetBalanceBonusCategory(RankConfig config, int balanceType) {
			return config.GetBonusCategory();
		}
		protected override string GetMailBonusTitle(RankConfig config, RankRecord record, long rankDate, int balanceType) {
			return m_RankTitle;
		}
		protected override string GetMailBonusContent(RankConfig config, RankRecord record, long rankDate, int balanceType) {
			// Boss index 0 selects Mail_DailyBossContent1, localized with the record's rank.
			var index = DailyBossConfig.GetBossIndex(rankDate);
			return $"Mail_DailyBossContent{index + 1}".ToLocalize(record.Rank);
		}
		protected string m_RankTitle = "Mail_DailyBossTitle".ToLocalize();
	}
}
