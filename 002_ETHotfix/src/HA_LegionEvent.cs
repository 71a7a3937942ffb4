/*
 * A time task for Ladder apps that fires every minute from its configured start time and calls
 * DoAction, whose calls compile only when ENABLE_HIVELOG is defined.
 */
using ETModel;
using MongoDB.Bson;
using MongoDB.Driver;

namespace ETHotfix
{
	[TimeTask(AppType.Ladder)]
	public class HA_LegionEvent: ATimeTask
	{
		public override string Name => "HA_LegionEvent";

		protected override void Setup()
		{
			m_Scheduler.SetTime("20231010235000").SetStep(1, TimeUnitType.Minute);
		}

		protected override void OnStep(TimeScheduler scheduler)
		{
			DoAction();
		}

		[System.Diagnostics.Conditional("ENABLE_HIVELOG")]
		void DoAction()
		{
			foreach (var g in SingleComponent<LegionComponent>.Instance.Legions.Values)
			{
			}
		}
	}
}
