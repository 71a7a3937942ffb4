using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One throne row.
	/// </summary>
	public class ThroneConfig : IConfig
	{
	}
}
