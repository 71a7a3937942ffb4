/*
 * Builds a ChainTimer named for the game, set to startTime with ConfigSkipNode(true), and has
 * ThemeBossTimerConfig.AddStages add stages from the theme's Duration using AssignTime and
 * GetAssignState.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 周年争夺赛计时器：同活动BOSS的轮次（ThemeBossTimerConfig），每轮战斗前先分配阵营
	/// </summary>
	public static class AnniversaryGameTimerConfig
	{
		/// <summary>
		/// 阵营分配时间（guessed: no file shows it）
		/// </summary>
		public const int AssignTime = 3600;

		public static ChainTimer CreateTimer(ThemesConfig config, long startTime)
		{
			var timer = ChainTimer.Create("AnniversaryGame").SetTime(startTime).ConfigSkipNode(true);
			return ThemeBossTimerConfig.AddStages(timer, config.Duration, AssignTime, AnniversaryGameTimerState.GetAssignState);
		}
	}
}
