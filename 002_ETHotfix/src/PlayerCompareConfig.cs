using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One player comparison row.
	/// </summary>
	public class PlayerCompareConfig : IConfig
	{
	}
}
