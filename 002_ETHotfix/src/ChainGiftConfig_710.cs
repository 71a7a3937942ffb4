using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One row of the theme chain gift table 710. Only its category names it, so it reads no columns of its own.
	/// </summary>
	public class ChainGiftConfig_710 : ChainGiftConfig
	{
	}
}
