using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One task row of free hero theme 06. Only its category names it, so it reads no columns of its own.
	/// </summary>
	public class ThemeFreeHeroTaskConfig_06 : ThemeTaskConfig
	{
	}
}
