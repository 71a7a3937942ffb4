using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The rift's members its commands (CMD_RIFT_PLAY, CMD_RIFT_BALANCE_GAME) call.
	/// </summary>
	public static partial class ThemeExtension
	{
		/// <summary>
		/// 战斗时间内：主题开启且未到参与截止（结束前3小时，同小游戏的 GetJoinLimitTime）。Guessed: no file shows the rift's battle window.
		/// </summary>
		public static bool CheckGiftInBattleTime(this Theme self)
		{
			return self.IsOpening() && DateMgr.Game.Now < self.GetJoinLimitTime();
		}

		/// <summary>
		/// 本期（当前 Step）的开始时间，排行按它分期
		/// </summary>
		public static long GetStepTime(this Theme self)
		{
			return self.GetConfig().GetStepTime(self);
		}
	}
}
