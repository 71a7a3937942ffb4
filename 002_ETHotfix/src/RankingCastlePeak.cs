/*
 * Permanent ranking of type 22 whose stored value packs a combined level-and-star score.
 * ResolveScore unpacks that score into Score (the star) and Payload (the level). TryBalanceAsync
 * walks the records and mails each player the daily reward configured for their level and star.
 * The localized content names the region and the rank looked up for that score.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 堡垒之巅
	/// </summary>
	public class RankingCastlePeak : ARankHandler
	{
		public override int Type => 22;

		protected override int Period => TimePeriod.Forever;

		protected readonly String m_MailTitle = "Mail_DailyCastlePeakTitle".ToLocalize();
		protected readonly String m_MailContent = "Mail_DailyCastlePeakContent";

		protected override void ResolveScore(IRankEntry entry, int subType, double sortValue) {
			// Drops the low 30 tiebreak bits; CastlePeakConfig.ParseScore then splits what remains
			// into level and star.
			int score = (int)((Int64)sortValue >> 30);
			var (level, star) = CastlePeakConfig.ParseScore(score);
			entry.Score = star;
			entry.Payload = level;
		}

		public override async ETTask TryBalanceAsync(int subType, long rankDate, long balanceTime,
			IEnumerable<RankRecord> list, int balanceType) {
			foreach (var record in list) {
				var level = record.Payload;
				var score = (int)record.Score;
				var config = CastlePeakDailyRewardConfigCategory
					.Instance.GetConfig(level, score);
				if (config == null) {
					// The loop stops at the first record with no reward config, so no later record
					// is mailed.
					break;
				}
				var bonuses = config.GetBonusList();
				var rank = CastlePeakDataConfigCategory.Instance.GetRankByScore(level, score);
				var mail = Mail.Personal.Create(
					m_MailTitle, 
					m_MailContent
					.ToLocalize(
						CastlePeakConfig.GetRegionNameKey(level),
						rank),
					null)
					.SetAttach(bonuses, "堡垒之巅")
					.SetSendTime(balanceTime);
				MailComponentSystem.Post(mail, record.Guid);
			}
			await ETTask.CompletedTask;
		}
	}
}
