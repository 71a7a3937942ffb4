namespace ETHotfix
{
    /// <summary>
    /// Int codes for hall sort keys: No is 0, and name, level, power, attack counts, online, post
    /// and dispatch permission take 1 to 8.
    /// </summary>
    public static class CampWarHallSortType
    {
        public const int No = 0;
        public const int Name = 1;
        public const int Level = 2;
        public const int Power = 3;
        public const int TodayAttackCount = 4;
        public const int AttackCount = 5;
        public const int Online = 6;
        public const int Post = 7;
        public const int AllowDispatch = 8;
    }
}
