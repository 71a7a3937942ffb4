/*
 * On Ladder apps, the hourly event at hour 1 logs rank data through HA.LogRank, but DoAction calls
 * only compile when ENABLE_HIVELOG is defined.
 */
using ETModel;
using MongoDB.Driver;
using MongoDB.Bson;

namespace ETHotfix
{
	[Event("Hourly")]
	public class HA_HourlyEvent: AEvent<long, int>
	{
		public override void Run(long now, int hour)
		{
			if (hour == 1)  // 每天1点到2点
			{
				if (!AppTypeHelper.Is(App.AppType, AppType.Ladder)) return;
				
				DoAction(now);
			}

		}

		[System.Diagnostics.Conditional("ENABLE_HIVELOG")]
		void DoAction(long now)
		{
			HA.LogRank(now).Coroutine();
		}
	}
}
