using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One row of the second wheel gift table of theme 617. Only its category names it, so it reads no columns of its own.
	/// </summary>
	public class ThemeWheelGiftConfig_617_1 : ThemeConfig
	{
	}
}
