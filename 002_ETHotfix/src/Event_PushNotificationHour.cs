/*
 * Runs the hourly push-notification pass when the hourly event fires, but only on apps whose type
 * includes Serv.
 */
using ETModel;

namespace ETHotfix
{
    //推送通知整点事件
	[Event("Hourly")]
	public class Event_PushNotificationHour : AEvent<long, int>
	{
		public override void Run(long now, int hour)
		{
            if (!App.AppType.Is(AppType.Serv))
				return;

			PushNotificationSystem.OnHourEvent(SingleComponent<PushNotificationComponent>.Instance);
		}
	}
}
