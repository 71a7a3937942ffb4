using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Calendar helpers on the game's clock (DateMgr.Game).
    /// </summary>
    public static class TimeUtil
    {
        /// <summary>
        /// The week of the month the game's day falls in: days 1 to 7 are week 1, 8 to 14 week 2...
        /// </summary>
        public static int GetWeekInMonth()
        {
            return (DateMgr.Game.GetMonthDay() - 1) / 7 + 1;
        }
    }
}
