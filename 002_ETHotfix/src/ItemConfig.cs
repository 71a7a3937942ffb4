using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One item of the item table. The build's callers so far need only its Id.
	/// </summary>
	public class ItemConfig : IConfig
	{
	}
}
