using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One attribute power row.
	/// </summary>
	public class AttrPowerJPConfig : IConfig
	{
	}
}
