using ETModel;

namespace ETHotfix
{
	public abstract partial class AZoneThemeHandler
	{
		/// <summary>
		/// 活动邮件标题（同 AAreaThemeHandler、AThemeHandler：按活动名取）
		/// </summary>
		protected string MailTitle => ActivitiesConfig.GetMailTitle(Name);

		/// <summary>
		/// [可选重写] 排行邮件标题（同 Theme_Rank）
		/// </summary>
		protected virtual string GetRankMailTitle()
		{
			return Mail.Localize("Mail_BalanceTitle", Name);
		}

		/// <summary>
		/// [可选重写] 排行邮件内容（同 Theme_Rank）
		/// </summary>
		protected virtual string GetRankMailContent(RankRecord record)
		{
			return Mail.Localize("Mail_BalanceContent", Name, record.Rank);
		}
	}
}
