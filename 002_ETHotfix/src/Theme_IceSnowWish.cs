/*
 * Wish theme that keeps a role's selected rewards as flags in SelectBonus, and an event-10002
 * amount selects the first config. At each step of a server-activated theme and on expiry, all
 * selected configs' bonuses are mailed together and the selection is cleared.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public class Theme_IceSnowWish : Theme_Expired
	{
		public const string Mail_IceSnowWishTittle = "Mail_IceSnowWishTittle";
		public const string Mail_IceSnowWishContent = "Mail_IceSnowWishContent";
		public virtual string MailWishTittle => Mail_IceSnowWishTittle;
		public virtual string MailWishContent => Mail_IceSnowWishContent;
		protected override void OnInitialized()
		{
			Game.EventSystem.Register<Role, int>(10002, RoleRecordCharged);
		}

		protected override void OnDispose()
		{
			Game.EventSystem.UnRegister(10002, new System.Action<Role, int>(RoleRecordCharged));
		}

		protected override void OnStep(Role role, Theme theme)
		{
			if (IsServerActivated(theme))
			{
				DoExpireTaskBonus(role, theme);
			}
		}

		/// <summary>
		/// Expiry and step share one path through DoExpireTaskBonus.
		/// </summary>
		protected override void DoExpiredBonus(Role role, Theme theme, bool expired = true)
		{
			DoExpireTaskBonus(role, theme, expired);
		}

		protected override void DoExpireTaskBonus(Role role, Theme theme, bool expired = true)
		{
			var wish = theme as IceSnowWish;
			if (wish.SelectBonus > 0)
			{
				var infos = new List<BonusInfo>();
				var configs = theme.GetConfigs();
				foreach (var (no, cfg) in configs)
				{
					// A config is included when BitsHelper.CheckBit finds its no flagged in
					// SelectBonus.
					if (BitsHelper.CheckBit(wish.SelectBonus, no))
					{
						infos.AddRange(cfg.GetBonusInfos());
					}
				}
				var thCfg = theme.GetConfig();
				MailComponentSystem.Post(Mail.Personal.Create(Mail.Localize(MailWishTittle), Mail.Localize(MailWishContent))
					.SetAttach(infos, thCfg.Name, false).SetSendTime(DateMgr.Game.GetDayStartTime()), wish.Domain.Guid);
			}
			// Cleared even when nothing was selected, so each selection is mailed at most once.
			wish.SelectBonus = 0;
		}

		private void RoleRecordCharged(Role role, int amount)
		{
			var theme = role.GetTheme(ID) as IceSnowWish;
			if (theme != null)
			{
				// Any amount marks the first config as selected.
				theme.SetBonusSelect(theme.GetFirstConfig().Id, true);
			}
		}
	}
}
