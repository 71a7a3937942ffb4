using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One task row of the remnant theme. Only its category names it, so it reads no columns of its own.
	/// </summary>
	public class ThemeRemnantTaskConfig : ThemeTaskConfig
	{
	}
}
