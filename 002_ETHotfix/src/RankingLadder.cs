/*
 * Weekly ranking of type 9, scored by LadderInfo.Score. Every mail text depends on balanceType:
 * the daily value picks the daily title, content and log label, and any other value picks the
 * weekly ones.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 竞技排行
	/// 每日生成每周排一次
	/// </summary>
	public class RankingLadder : ARankHandler {

		public override int Type => 9;
		protected override int Period => TimePeriod.Weekly;

		/// <summary>
		/// The only balanceType value treated as daily; every other value is handled as weekly.
		/// </summary>
		private const int DAILY_BALANCE = 1;

		protected override long GetUnlockScore(Role role) {
			return role.LadderInfo.Score;
		}

		protected override string GetMailBonusTitle(RankConfig config, RankRecord record, long rankDate, int balanceType) {
			return balanceType == DAILY_BALANCE ? Mail_DailyLadderTitle : Mail_WeeklyLadderTitle;
		}

		protected override string GetMailBonusContent(RankConfig config, RankRecord record, long rankDate, int balanceType) {
			return balanceType == DAILY_BALANCE ? "Mail_DailyLadderContent".ToLocalize(record.Rank)
				: "Mail_WeeklyLadderContent".ToLocalize(record.Rank);
		}

		protected override string GetMailBonusLog(RankConfig config, int balanceType) {
			return balanceType == DAILY_BALANCE ? "竞技每日奖励" : "竞技每周奖励";
		}

		/// <summary>
		/// Both titles are localized once per handler instance.
		/// </summary>
		readonly String Mail_DailyLadderTitle = Mail.Localize("Mail_DailyLadderTitle");
		readonly String Mail_WeeklyLadderTitle = Mail.Localize("Mail_WeeklyLadderTitle");
	}
}
