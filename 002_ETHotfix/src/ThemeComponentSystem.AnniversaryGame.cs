/*
 * Checks for the anniversary contest: a challenge or sweep is judged by the theme boss start
 * check, and claim-all passes once any target row is reached and unclaimed.
 */
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		/// <summary>
		/// 周年争夺赛挑战（扫荡）检查：周年争夺赛是活动BOSS，检查同活动BOSS
		/// </summary>
		public static string CheckAnniversaryGameStart(this ThemeComponent self, AnniversaryGame theme, bool isSweep)
		{
			return self.CheckThemeBossStart(theme, isSweep);
		}

		/// <summary>
		/// 周年争夺赛阵营目标一键领取检查：阵营总分达到而未领的目标至少有一个
		/// </summary>
		public static string CheckAnniversaryGameTargetAll(this ThemeComponent self, AnniversaryGame theme, long totalScore)
		{
			var list = AnniversaryGameTargetConfigCategory.Instance.GetConfigs(theme.ID);
			if (list != null)
			{
				foreach (AnniversaryGameTargetConfig config in list)
				{
					// For example, a total of 1200 passes a row of Score 1000 whose No is not yet
					// bonused, and one such row is enough.
					if (totalScore >= config.Score && !theme.IsBonused(config.No))
					{
						return null;
					}
				}
			}
			// Guessed from the theme's bonus checks (GetUnfinishError): nothing reached to claim.
			return "Activity_NotFinish";
		}
	}
}
