namespace ETHotfix
{
    /// <summary>
    /// 军团战阶段: the legion war timer's states. 0 is before the schedule, 1 its begin and 2 its
    /// finish; every other state is one step of one day of the week. The legion war's day steps
    /// are 1 match, 2 prepare, 3 war play, 4 war stop, 5 balance (its timer handler's switch); the
    /// wild roar reads its own steps (Wait, Apply, Play, End) from the same encoding.
    /// </summary>
    public static class LegionWarState
    {
        // Guessed from the callers: the wild roar's four steps in the order its handler runs them.
        public const int Wait = 1;
        public const int Apply = 2;
        public const int Play = 3;
        public const int End = 4;

        // Guessed encoding: day * 10 + step, which keeps every day state above the finish (2).
        private const int DayFactor = 10;

        public static int GetDayState(int day, int step)
        {
            return day * DayFactor + step;
        }

        public static int GetDay(int state)
        {
            return state / DayFactor;
        }

        public static int GetDayStep(int state)
        {
            return state < DayFactor ? 0 : state % DayFactor;
        }

        /// <summary>The war is being fought (day step 3, 对抗战开始).</summary>
        public static bool IsWarPlay(int state)
        {
            return GetDayStep(state) == 3;
        }

        /// <summary>The war is paused (day step 4, 对抗战暂停).</summary>
        public static bool IsWarStop(int state)
        {
            return GetDayStep(state) == 4;
        }
    }
}
