using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One team tag row.
	/// </summary>
	public class TeamTagConfig : IConfig
	{
	}
}
