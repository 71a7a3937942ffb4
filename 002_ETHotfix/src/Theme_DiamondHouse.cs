/*
 * Task theme where claiming a task adds diamonds to a stored total instead of granting them, with
 * a percentage boost for VIP roles. On expiry the whole total is mailed as a single bonus of class
 * 1002.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public class Theme_DiamondHouse : Theme_Task
	{
		/// <summary>
		/// Keyed by Config.ThemeId; each value holds the theme type whose IceSnowVip state is
		/// checked and the percent added. A ThemeId absent here makes the lookup throw.
		/// </summary>
		private readonly Dictionary<int, (int vipTheme, int bonusAdd)> m_VipMap = new Dictionary<int, (int vipTheme, int bonusAdd)>
		{
			{115, (117, 20)},
			{138, (140, 20)},
			{225, (226, 20)}
		};
		private const string Mail_IceSnowHouseTittle = "Mail_IceSnowHouseTittle";
		private const string Mail_IceSnowHouseContent = "Mail_IceSnowHouseContent";
		public override string DoBonusTask(Role role, int task)
		{
			var theme = role.GetTheme<IceSnowHouse>(Index);
			if (theme == null)
			{
				return "Activity_Expired";
			}

			var taskConfig = theme.GetTaskConfig(task);
			// Only the amount of the first bonus entry is used.
			var addAmount = taskConfig.GetFirstBonus().Amount;
			var (vipTheme, bonusAdd) = m_VipMap[Config.ThemeId];

			if (role.GetThemeByType(vipTheme) is IceSnowVip vipThemeIns && vipThemeIns.IsVip)
			{
				// Integer percent boost: 50 with 20 gives 50 + 1000/100 = 60, while 4 gives 4 +
				// 80/100 = 4 because the division truncates.
				addAmount += addAmount * bonusAdd / 100;
			}
			theme.Diamond += addAmount;
			theme.SetTaskBonused(task, true);
			LogTask(role, task);
			return null;
		}

		protected override void DoExpireTaskBonus(Role role, Theme theme, bool expired = true)
		{
			// The accumulated total is mailed, dated at the day's start, to the theme's domain;
			// nothing is sent when it is zero or less.
			var reward = (theme as IceSnowHouse).Diamond;
			if (reward > 0)
			{
				var bonus = BonusInfo.Build(1002, reward);
				var thCfg = theme.GetConfig();
				MailComponentSystem.Post(Mail.Personal.Create(Mail.Localize(Mail_IceSnowHouseTittle), Mail.Localize(Mail_IceSnowHouseContent))
					.SetAttach(bonus, thCfg.Name, false).SetSendTime(DateMgr.Game.GetDayStartTime()), theme.Domain.Guid);
			}
		}
	}
}
