namespace ETHotfix
{
    /// <summary>
    /// 荒野咆哮阶段: the wild roar timer's states, in LegionWarState's encoding (1 the week's begin,
    /// 2 its finish, every other state one step of one day: day * 10 + step).
    /// </summary>
    public static class WildRoarState
    {
        public const int Begin = 1;
        public const int Finish = 2;

        // Guessed from the callers: a state of its own besides begin and finish, below the day states.
        public const int Open = 3;

        public static int GetDay(int state)
        {
            return LegionWarState.GetDay(state);
        }

        /// <summary>
        /// The race is running (the day's Play step).
        /// </summary>
        public static bool IsPlay(int state)
        {
            return LegionWarState.GetDayStep(state) == LegionWarState.Play;
        }
    }
}
