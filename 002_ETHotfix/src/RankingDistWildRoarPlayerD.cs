/*
 * Daily player ranking of type 33 that accepts only positive scores. Reward mails use a fixed
 * localized title and Mail_WildRoarContent2, localized with the record's rank.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 狂猎排行
	/// </summary>
	public class RankingDistWildRoarPlayerD : ARankHandler
	{
		public override int Type => 33;
		protected override int Period => TimePeriod.Daily;

		protected override bool CheckRule(Role role, int subType, long score, long rankDate, long joinTime) {
			return score > 0;
		}
		protected string m_RankTitle = "Mail_WildRoarTitle2".ToLocalize();

		protected override string GetMailBonusTitle(RankConfig config, RankRecord record, long rankDate, int balanceType) {
			return m_RankTitle;
		}

		protected override string GetMailBonusContent(RankConfig config, RankRecord record, long rankDate, int balanceType) {
			return Mail.Localize("Mail_WildRoarContent2", record.Rank);
		}
	}
}
