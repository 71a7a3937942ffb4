using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One ads activity row.
	/// </summary>
	public class ActivityAdsConfig : ActivityConfig
	{
	}
}
