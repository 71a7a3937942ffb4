using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// Runs the "Hourly" event (now, hour of day) on every hour of the game clock, and the "Daily"
	/// event on the first hour of a new day.
	/// </summary>
	[TimeTask(AppType.AllServer)]
	public class HourlyEventTask : ATimeTask
	{
		private int day;

		public override string Name => nameof(HourlyEventTask);

		protected override void Setup()
		{
			this.day = DateMgr.Game.GetLocalDay();
			m_Scheduler.SetTime(DateMgr.Game.GetDayStartTime()).SetStep(1, TimeUnitType.Hour);
		}

		protected override void OnStep(TimeScheduler scheduler)
		{
			Game.EventSystem.Run("Hourly", (long) DateMgr.Game.Now, DateMgr.Game.GetHourOfDay());
			int today = DateMgr.Game.GetLocalDay();
			if (today != this.day)
			{
				this.day = today;
				Game.EventSystem.Run("Daily");
			}
		}
	}
}
