/*
 * Weekly ranking of type 23. Its reward mails use a fixed localized title and a content string
 * filled with the record's rank.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 围剿排行
	/// </summary>
	public class RankingDistDan : ARankHandler {

		public override int Type => 23;
		protected override int Period => TimePeriod.Weekly;

		protected override string GetMailBonusTitle(RankConfig config, RankRecord record, long rankDate, int balanceType) {
			return m_RankTitle;
		}

		protected override string GetMailBonusContent(RankConfig config, RankRecord record, long rankDate, int balanceType) {
			return "Mail_DistDanRewardContent".ToLocalize(record.Rank);
		}

		/// <summary>
		/// Localized once, when the handler instance is created.
		/// </summary>
		protected string m_RankTitle = "Mail_DistDanRewardTitle".ToLocalize();
	}
}
