using ETModel;

namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		/// <summary>
		/// 切换服务器时间: only a backward shift resets the handlers (as the activities' and the area
		/// themes'); a forward one is left to each handler's scheduler.
		/// </summary>
		public static void OnShiftTime(this ThemeComponent self, bool backward)
		{
			if (!backward)
			{
				return;
			}
			foreach (IThemeHandler handler in new System.Collections.Generic.List<IThemeHandler>(self.Handlers.Values))
			{
				(handler as AThemeHandler)?.Reset();
			}
		}
	}
}
