namespace ETHotfix
{
    /// <summary>
    /// 铁域争锋阶段: the destiny arena timer's states. 1 the season's begin, 4 its balance, 7 its
    /// reward, 5 its finish; 4097 and 8193 the begins of its two 14-day sub-seasons. Every other
    /// state is one step of one day of a sub-season: 2 the day's start, 3 its balance (the daily
    /// settlement), 6 its reward (the zone timer handler's switch).
    /// </summary>
    public static class DestinyArenaState
    {
        // Guessed encoding, read off 4097 (0x1001) and 8193 (0x2001): the sub-season in bits 12 to
        // 15, the day of the sub-season in bits 4 to 11, the step in bits 0 to 3. It keeps every
        // state of the second sub-season at or above 8193 (DestinyArenaComponent.GetVersion).
        public const int DailyStart = 2;
        public const int DailyBalance = 3;
        public const int DailyReward = 6;

        public static int GetSeasonBegin(int season)
        {
            return GetDayState(season, 0, 1);
        }

        public static int GetDayState(int season, int day, int step)
        {
            return (season << 12) | (day << 4) | step;
        }

        public static int GetDay(int state)
        {
            return (state >> 4) & 0xFF;
        }

        public static int GetDayStep(int state)
        {
            return state & 0xF;
        }

        /// <summary>
        /// The day's ranks are being settled (from the day's balance to its reward): only suppress
        /// challenges go on.
        /// </summary>
        public static bool IsDailySettlement(int state)
        {
            return GetDay(state) > 0 && GetDayStep(state) == DailyBalance;
        }
    }
}
