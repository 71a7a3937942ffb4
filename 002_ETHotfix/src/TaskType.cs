namespace ETHotfix
{
    /// <summary>
    /// Task kinds whose progress the plays count (Role.AddTaskRecord, SetTaskMaxRecord, GetTaskProg).
    /// </summary>
    public static class TaskType
    {
        // T1072 carries its number; the others are guessed (numbers no task id of the first commit uses).
        public const int T1072 = 1072;
        public const int ResonanceLevel = 1211;
        public const int DroneLv = 1212;
        public const int DroneStarLv = 1213;
        public const int EmblemCompose = 1214;
        public const int EmblemOn = 1215;
        public const int 激活的圣物数量 = 1216;
        public const int 圣物最大等级 = 1217;
        public const int JoinLegion = 1218;
        public const int LegionDonate = 1219;
        public const int Maze = 1220;
        public const int MazeClearCount = 1221;
        public const int DestinyArenaChallenge = 1222;
        // TaskFun.MineBoss / TaskFun.MazeIsFirstFight of the lode and maze commands (guessed).
        public const int MineBoss = 1223;
        public const int MazeIsFirstFight = 1224;
    }
}
