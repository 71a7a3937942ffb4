/*
 * On close, passes the role and activity to the shared DoExpiredTaskBonus step.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 活动结束时补发已完成未领取的任务奖励
	/// </summary>
	public class Activity_ExpiredTask : AActivityHandler
	{
		protected override void OnClose(Role role, Activity activity)
		{
			DoExpiredTaskBonus(role, activity);
		}
	}
}
