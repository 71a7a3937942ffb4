using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One row of step charge theme 519. Only its category names it, so it reads no columns of its own.
	/// </summary>
	public class ThemeStepChargeConfig_519 : ThemeConfig
	{
	}
}
