/*
 * Hands DoExpiredTaskBonus the activity's Domain at each daily reset and the closing role at
 * close.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 每日充值：每日重置前与活动结束时补发已完成未领取的任务奖励
	/// </summary>
	public class Activity_DailyCharge : AActivityHandler
	{
		public override void OnDaily(Activity activity)
		{
			DoExpiredTaskBonus(activity.Domain, activity);
		}

		protected override void OnClose(Role role, Activity activity)
		{
			DoExpiredTaskBonus(role, activity);
		}
	}
}
