using ETModel;

namespace ETHotfix
{
	[TimeTask(AppType.Game)]
	public class DA_LegionEvent : ATimeTask
	{
		public override string Name => nameof(DA_LegionEvent);

		protected override void Setup()
		{
#if ENABLE_DASYSTEM
			m_Scheduler.SetTime("20231010235000").SetStep(1, TimeUnitType.Hour);
#endif
		}

		protected override void OnStep(TimeScheduler scheduler)
		{
			if (!App.EnableDataAcquisition)
			{
				return;
			}
			var list = SingleComponent<LegionComponent>.Instance.Legions.Values;
			foreach (var legion in list)
			{
				DA.LogLegion(legion, 0); // 0: the hourly snapshot (guessed; DA.LogLegionUpgrade sends 1)
			}
		}
	}

	[Event("Hourly")]
	public class DA_RankEvent : AEvent<long, int>
	{
		public override void Run(long now, int hour)
		{
#if ENABLE_DASYSTEM
			if (hour != 1 || !App.AppType.Is(AppType.Game))
			{
				return;
			}
			if (!App.EnableDataAcquisition)
			{
				return;
			}
			DA.LogRank(now).Coroutine();
#endif
		}
	}

}
