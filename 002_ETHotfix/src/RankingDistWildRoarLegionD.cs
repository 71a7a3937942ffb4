/*
 * Daily legion ranking of type 32. For each ranked record whose Guid resolves to a legion, it
 * mails the rank's bonus to every player in that legion's LegionWildRoarInfo.Members. Records with
 * no matching legion are skipped.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 狂猎排行
	/// </summary>
	public class RankingDistWildRoarLegionD : ALegionRank
	{
		public override int Type => 32;
		protected override int Period => TimePeriod.Daily;

		protected override bool CheckRule(Role role, int subType, long score, long rankDate, long joinTime) {
			return score > 0;
		}
		protected string m_RankTitle = "Mail_WildRoarTitle".ToLocalize();

		public override async ETTask TryBalanceAsync(int subType, long rankDate, long balanceTime, IEnumerable<RankRecord> list, int balanceType) {
			var config = RankConfigCategory.Instance.Get(Type);
			if (config != null) {
				var category = GetBalanceBonusCategory(config, balanceType);
				if (category != null) {
					foreach (var record in list) {
						var legion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, record.Guid);
						if (legion != null) {
							// The bonus is looked up by subType and rank. A null result sends no
							// mail, but the list is still cleared below.
							var bonus = category.GetRankBonus(subType, record.Rank);
							if (bonus != null) {
								var members = legion.LegionWildRoarInfo.Members;
								if (members != null) {
									foreach (var playerId in members) {
										MailComponentSystem.Post(Mail.Personal
											.Create(m_RankTitle, Mail.Localize("Mail_WildRoarContent", record.Rank), null)
											.SetAttach(bonus.GetBonusList(), config.Name, true)
											.SetSendTime(balanceTime), playerId);
									}
								}
							}
							// Reset for every legion found, whether or not a bonus matched, so the
							// next day's list starts empty.
							legion.LegionWildRoarInfo.Members = new List<String>();
						}
					}
				}
			}
			await ETTask.CompletedTask;
		}
	}
}
