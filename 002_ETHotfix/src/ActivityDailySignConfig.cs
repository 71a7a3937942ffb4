using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One daily sign-in activity row (a day of a loop). Only its category names it, so it reads no columns of its own.
	/// </summary>
	public class ActivityDailySignConfig : ActivityConfig
	{
	}
}
