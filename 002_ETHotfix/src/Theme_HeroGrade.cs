/*
 * Tracks the highest hero quality a role reaches for the theme's hero. Roles claim finished tiers
 * manually, and on close every finished unclaimed tier is sent in one bonus. Quality updates
 * arrive through event 10005 with role, class id and quality.
 */
using ETModel;

namespace ETHotfix
{
	public class Theme_HeroGrade : Theme_Expired
	{
		protected override void OnInitialized()
		{
			Game.EventSystem.Register<Role, int, int>(10005, RoleHeroQuality);
		}

		protected override void OnDispose()
		{
			Game.EventSystem.UnRegister(10005, new System.Action<Role, int, int>(RoleHeroQuality));
		}

		private void RoleHeroQuality(Role role, int classId, int quality)
		{
			// Returns early only when the class differs from RefConfig and no favor group is
			// configured. With a favor group, the check against the role's chosen hero decides
			// instead.
			if (classId != Config.RefConfig && !ThemeHeroFavorConfigCategory.Instance.Contains(Config.GroupId))
			{
				return;
			}
			var theme = role.GetTheme(Index);
			if (theme != null)
			{
				var favor = ThemeHeroFavorConfigCategory.Instance.Get(Config.GroupId);
				// ProgValue2 indexes the favor group's hero list, so only that chosen hero's
				// quality counts.
				if (favor != null && favor.HeroList[theme.ProgValue2] != classId)
				{
					return;
				}

				// Progress only rises, so it keeps the highest quality seen.
				if (quality.IsQualityGreater(theme.ProgValue))
				{
					theme.ProgValue = quality;
				}
			}
		}

		/// <summary>
		/// Returns null on success or an error key, checking in order that the theme exists, the
		/// tier exists, it is unclaimed and it is finished.
		/// </summary>
		public override string DoBonus(Role role, int no)
		{
			var theme = role.GetTheme(Index);
			if (theme == null)
			{
				return "Activity_Expired";
			}

			var config = theme.GetConfig(no);
			if (config == null)
			{
				return "Bonus_NotFound";
			}

			if (theme.IsBonused(no))
			{
				return "Bonus_Received";
			}

			if (!theme.IsFinish(no))
			{
				return "Bonus_NotFinish";
			}

			theme.SetBonused(no, true);
			role.GiveBonus(config.GetBasicBonusInfo(), Name);
			LogToDB(role, no, false);
			return null;
		}

		protected override void DoExpiredBonus(Role role, Theme theme, bool expired = true)
		{
			var configs = theme.GetConfigs();
			if (configs != null)
			{
				var infos = BonusInfos.Create();
				foreach (var (no, cfg) in configs)
				{
					// Entry 0 is never granted on expiry.
					if (no == 0)
					{
						continue;
					}

					if (theme.IsBonused(no))
					{
						continue;
					}

					if (!theme.IsFinish(no))
					{
						continue;
					}

					theme.SetBonused(no, true);
					LogToDB(role, no, expired, false);
					infos.Add(cfg.GetBasicBonusInfo());
				}

				if (!infos.IsEmpty)
				{
					SendBonus(role, theme, infos.Export(), expired);
				}
			}
		}
	}
}
