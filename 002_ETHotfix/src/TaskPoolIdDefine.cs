namespace ETHotfix
{
    /// <summary>
    /// Task pool ids (task progress kinds) the code names.
    /// </summary>
    public static class TaskPoolIdDefine
    {
        // The numbered names carry their number; CustomNum and Daily are guessed.
        public const int CustomNum = 1;
        public const int Daily = 2;
        public const int DailyTask_Task_1120 = 1120;
        public const int DragonFall_Task_1059 = 1059;
        public const int EveningWind_Task_1050 = 1050;
        public const int EveningWind_Task_1108 = 1108;
        public const int PropItem_1078 = 1078;
    }
}
