using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One unit row.
	/// </summary>
	public class UnitConfig : IConfig
	{
	}
}
