/*
 * Weekly version of the legion ranking, type 34. It pays the rank's bonus to every player in
 * LegionWildRoarInfo.WeeklyMembers, using weekly title and content strings. Records whose Guid
 * resolves to no legion are skipped.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 狂猎排行(周榜）
	/// </summary>
	public class RankingDistWildRoarLegionW : ALegionRank
	{
		public override int Type => 34;
		protected override int Period => TimePeriod.Weekly;

		protected override bool CheckRule(Role role, int subType, long score, long rankDate, long joinTime) {
			return score > 0;
		}
		protected string m_RankTitle = "Mail_WildRoarWeeklyTitle".ToLocalize();

		public override async ETTask TryBalanceAsync(int subType, long rankDate, long balanceTime, IEnumerable<RankRecord> list, int balanceType) {
			var config = RankConfigCategory.Instance.Get(Type);
			if (config != null) {
				var category = GetBalanceBonusCategory(config, balanceType);
				if (category != null) {
					foreach (var record in list) {
						var legion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, record.Guid);
						if (legion != null) {
							// The bonus is found by subType and rank. Without one no mail is sent,
							// yet WeeklyMembers is still reset.
							var bonus = category.GetRankBonus(subType, record.Rank);
							if (bonus != null) {
								var members = legion.LegionWildRoarInfo.WeeklyMembers;
								if (members != null) {
									foreach (var playerId in members) {
										MailComponentSystem.Post(Mail.Personal
											.Create(m_RankTitle, Mail.Localize("Mail_WildRoarWeeklyContent", record.Rank), null)
											.SetAttach(bonus.GetBonusList(), config.Name, true)
											.SetSendTime(balanceTime), playerId);
									}
								}
							}
							// Cleared for every legion found, so the next week's list starts
							// empty.
							legion.LegionWildRoarInfo.WeeklyMembers = new List<String>();
						}
					}
				}
			}
			await ETTask.CompletedTask;
		}
	}
}
