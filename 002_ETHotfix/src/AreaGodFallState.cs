namespace ETHotfix
{
    /// <summary>
    /// 神陨阶段: the states of the area god fall's season timer. The season begins, runs six days of
    /// two rounds each (a round loads the members' teams, then fights its sub-rounds), is balanced
    /// and finishes. States grow through the season, so a later state is always a larger number.
    /// </summary>
    public static class AreaGodFallState
    {
        // Guessed encoding (no file shows the numbers): day * 100 + round * 10 + sub-round, the load
        // of a round being its sub-round 0; the season's begin below the days, its balance and finish
        // above them.
        public const int BeginSeason = 1;
        public const int BalanceSeason = 900;
        public const int FinishSeason = 1000;

        public const int DayOneBeginLoadRound1 = 110;
        public const int DayOneBeginLoadRound2 = 120;
        public const int DayTwoBeginLoadRound1 = 210;
        public const int DayTwoBeginLoadRound2 = 220;
        public const int DayThreeBeginLoadRound1 = 310;
        public const int DayThreeBeginLoadRound2 = 320;
        public const int DayFourBeginLoadRound1 = 410;
        public const int DayFourBeginLoadRound2 = 420;
        public const int DayFiveBeginLoadRound1 = 510;
        public const int DayFiveBeginLoadRound2 = 520;
        public const int DaySixBeginLoadRound1 = 610;
        public const int DaySixBeginLoadRound2 = 620;

        public const int Days = 6;
        public const int Rounds = 2;

        // One sub-round for each of a member's five teams (AreaGodFallMember.Team1..Team5).
        public const int SubRounds = 5;

        public static int GetState(int day, int round, int subRound)
        {
            return day * 100 + round * 10 + subRound;
        }

        public static bool IsRound(int state)
        {
            return state >= GetState(1, 1, 0) && state < BalanceSeason;
        }

        public static int GetDay(int state)
        {
            return IsRound(state) ? state / 100 : 0;
        }

        public static int GetRoundNum(int state)
        {
            return IsRound(state) ? state / 10 % 10 : 0;
        }

        public static int GetSubRoundNum(int state)
        {
            return IsRound(state) ? state % 10 : 0;
        }

        /// <summary>
        /// The round a state belongs to, as one growing number (day * 10 + round); 0 outside the rounds.
        /// </summary>
        public static int GetStateRoundState(int state)
        {
            return IsRound(state) ? state / 10 : 0;
        }

        public static bool InSeason(int state)
        {
            return state >= BeginSeason && state < BalanceSeason;
        }

        /// <summary>
        /// A member is marked with the state it joined at.
        /// </summary>
        public static int GetJoinState(int state)
        {
            return state;
        }

        /// <summary>
        /// A member fights from the first round loaded after it joined: the round's load reads the
        /// teams of those already in.
        /// </summary>
        public static bool CanMatch(int state, int joinState)
        {
            return GetStateRoundState(joinState) < GetStateRoundState(state);
        }
    }
}
