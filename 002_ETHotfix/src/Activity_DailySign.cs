using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 每日签到（ActivityDailySign）的处理者：签到一天计入累计与今日次数（OnDaily 据此推进下一天）。
	/// The counting is guessed from what CMD_ACTIVITY_DAILY_SIGN/CheckDailySign and OnDaily read.
	/// </summary>
	public class Activity_DailySign : Activity_Common
	{
		/// <summary>
		/// A new period's first day is signable at once, as OnDaily makes the day after the signed total signable.
		/// </summary>
		protected override void OnOpen(Role role, Activity activity)
		{
			activity.ProgValue = ((ActivityDailySign) activity).Times + 1;
		}

		public override void DoBonus(Role role, Activity activity, ActivityConfig config, int payload = 0)
		{
			base.DoBonus(role, activity, config, payload);
			ActivityDailySign sign = (ActivityDailySign) activity;
			// A second sign of the day (CheckDailySign) pays the same number again: the day counts once.
			if (sign.DailyTimes == 0) sign.Times++;
			sign.DailyTimes++;
		}
	}
}
