using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Fixed rules of the wild roar (荒野咆哮): its play days and its weekly schedule (WildRoarState:
    /// the week's begin and finish, and each day's wait, sign-up, play and end steps).
    /// </summary>
    public class WildRoarConfig
    {
        // Guessed from the callers (no file shows the schedule): the week starts on a Monday, and the
        // race runs on days 2, 4 and 6 of it.
        public const string StartTime = "20240902000000";
        public static readonly int[] PlayDays = { 2, 4, 6 };

        /// <summary>
        /// The weekly schedule, in seconds from each week's start. The handler works a day's step at
        /// the node that ends it, so each day's end step is closed by the next day's wait (or the finish).
        /// </summary>
        public static ChainTimer CreateTimer()
        {
            ChainTimer timer = ChainTimer.Create("WildRoar");
            timer.SetTime(StartTime)
                .SetInterval(1, TimeUnitType.Weekly)
                .AddNode(0, WildRoarState.Begin);
            // Guessed hours: wait from 00:00, sign-up from 12:00, race from 20:00 to 20:30.
            for (int day = 1; day <= 7; ++day)
            {
                long dayStart = (day - 1) * 24 * 3600L;
                timer.AddNode(dayStart + 1, LegionWarState.GetDayState(day, LegionWarState.Wait))
                    .AddNode(dayStart + 12 * 3600, LegionWarState.GetDayState(day, LegionWarState.Apply))
                    .AddNode(dayStart + 20 * 3600, LegionWarState.GetDayState(day, LegionWarState.Play))
                    .AddNode(dayStart + 20 * 3600 + 30 * 60, LegionWarState.GetDayState(day, LegionWarState.End));
            }
            // The week settles at 23:50 on its last day.
            timer.AddNode(6 * 24 * 3600 + 23 * 3600 + 50 * 60, WildRoarState.Finish);
            return timer;
        }
    }
}
