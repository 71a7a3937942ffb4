namespace ETHotfix
{
    /// <summary>
    /// Task kinds whose progress the equipment and the secret map count (Role.RefreshTaskProg, AddTaskRecord,
    /// SetTaskMaxRecord).
    /// </summary>
    public static class TaskRequire
    {
        // Guessed: numbers no task id of the first commit uses.
        public const int KeepEquipCount = 1201;
        public const int LegendCount = 1202;
        public const int ComposeEquipCount = 1203;
        public const int EquipMaxLevel = 1204;
        public const int PassSecretMap = 1205;
    }
}
