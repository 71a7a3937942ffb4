using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One row of display theme 4060. Only its category names it, so it reads no columns of its own.
	/// </summary>
	public class ThemeDisplayConfig_4060 : ThemeDisplayBaseConfig
	{
	}
}
