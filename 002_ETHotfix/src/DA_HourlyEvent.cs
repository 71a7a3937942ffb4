/*
 * On the hourly event, and only for hour 1 on a game server, hands each role from
 * PlayerComponent.BroadcastAction to DA.LogUser. Calls to DoAction are compiled out unless
 * ENABLE_DASYSTEM is defined.
 */
using System.Diagnostics;
using ETModel;

namespace ETHotfix
{
	[Event("Hourly")]
	public class DA_HourlyEvent : AEvent<long, int>
	{
		public override void Run(long now, int hour)
		{
			if (hour != 1 || !App.AppType.Is(AppType.Game))
			{
				return;
			}

			DoAction(now);
		}

		[Conditional("ENABLE_DASYSTEM")]
		private void DoAction(long now)
		{
			SingleComponent<PlayerComponent>.Instance.BroadcastAction(
				(r) => DoHourlyLogin(r),
				"DA_HourlyEvent");
		}

		private void DoHourlyLogin(Role role)
		{
			if (role != null)
			{
				DA.LogUser(role);
			}
		}
	}

}
