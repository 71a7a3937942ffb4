/*
 * On expiry, grants in one send every unclaimed tier from the first unclaimed one up to the last
 * tier that current progress reaches.
 */
using ETModel;

namespace ETHotfix
{
	public class Theme_ExpiredX : Theme_Expired
	{
		protected override void DoExpiredBonus(Role role, Theme theme, bool expired = true)
		{
			var maxNo = theme.GetMaxNo();
			var first = theme.FirstUnBonus(maxNo);
			if (first > 0)
			{
				var infos = BonusInfos.Create();
				var progress = theme.ProgValue;
				var configs = theme.GetConfigs();
				for (var no = first; no <= maxNo; ++no)
				{
					var config = configs[no];
					// Stops at the first unmet condition. For example, progress 250 against
					// conditions 100, 200 and 300, starting at tier one, grants tiers one and two.
					if (progress < config.Cond)
					{
						break;
					}
					if (!theme.IsBonused(no))
					{
						theme.SetBonused(no, true);
						LogToDB(role, no, expired, false);
						infos.Add(config.GetFinalBonusInfos());
					}
				}

				if (!infos.IsEmpty)
				{
					SendBonus(role, theme, infos.Export(), expired);
				}
			}
		}
	}
}
