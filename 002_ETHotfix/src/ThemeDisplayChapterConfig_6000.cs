using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One chapter row of display theme 6000. Only its category names it, so it reads no columns of its own.
	/// </summary>
	public class ThemeDisplayChapterConfig_6000 : ThemeDisplayBaseChapterConfig
	{
	}
}
