using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Fixed rules of the legion war (军团战): its play days and its weekly schedule (LegionWarState:
    /// the week's begin and finish, and each day's match, prepare, war play, war stop and balance steps).
    /// </summary>
    public class LegionWarConfig
    {
        // Guessed from the callers (no file shows the schedule): the week starts on a Monday, and the
        // war runs on days 1, 3 and 5 of it.
        public const string StartTime = "20240902000000";
        public static readonly int[] PlayDays = { 1, 3, 5 };

        /// <summary>
        /// The weekly schedule, in seconds from each week's start. The handler works a day's step at
        /// the node that ends it, so each day's balance step is closed by the next day's match (or the finish).
        /// </summary>
        public static ChainTimer CreateTimer()
        {
            ChainTimer timer = ChainTimer.Create("LegionWar");
            timer.SetTime(StartTime)
                .SetInterval(1, TimeUnitType.Weekly)
                .AddNode(0, 1); // 赛程开始
            // Guessed hours: match from 00:00, prepare from 05:00, war from 20:00, paused at 20:30,
            // balance from 21:00.
            for (int day = 1; day <= 7; ++day)
            {
                long dayStart = (day - 1) * 24 * 3600L;
                timer.AddNode(dayStart + 1, LegionWarState.GetDayState(day, 1))
                    .AddNode(dayStart + 5 * 3600, LegionWarState.GetDayState(day, 2))
                    .AddNode(dayStart + 20 * 3600, LegionWarState.GetDayState(day, 3))
                    .AddNode(dayStart + 20 * 3600 + 30 * 60, LegionWarState.GetDayState(day, 4))
                    .AddNode(dayStart + 21 * 3600, LegionWarState.GetDayState(day, 5));
            }
            // The week settles at 23:50 on its last day.
            timer.AddNode(6 * 24 * 3600 + 23 * 3600 + 50 * 60, 2); // 赛程结束
            return timer;
        }
    }
}
