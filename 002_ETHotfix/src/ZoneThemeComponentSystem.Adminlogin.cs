using ETModel;

namespace ETHotfix
{
	public static partial class ZoneThemeComponentSystem
	{
		/// <summary>
		/// 切换服务器时间: only a backward shift resets the themes (as the activities' and the area
		/// themes').
		/// </summary>
		public static void OnShiftTime(this ZoneThemeComponent self, bool backward)
		{
			if (backward)
			{
				self.Reset();
			}
		}
	}
}
