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
	}
}
