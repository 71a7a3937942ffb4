using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One adventure activity row.
	/// </summary>
	public class ActivityAdventureConfig : ActivityConfig
	{
	}
}
