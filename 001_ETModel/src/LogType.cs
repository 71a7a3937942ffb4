namespace ETModel
{
    /// <summary>
    /// Kinds of log lines: a battle log's unit lines (BattleInfo.AddLog's level) and the emblem
    /// actions the data platform logs (DA.LogEmblem). The numbers are a guess, nothing in the code
    /// shows them.
    /// </summary>
    public static class LogType
    {
        public const int Unit = 1;

        public const int EmblemCompose_OK = 101;
        public const int EmblemCompose_Failed = 102;
        public const int EmblemDecom = 103;
        public const int EmblemRefine = 104;
        public const int EmblemReplaceSkill = 105;
        public const int EmblemReset = 106;
        public const int EmblemResetSave = 107;
        public const int EquipEmblem_TakeOn = 108;
        public const int EquipEmblem_TakeOff = 109;
        public const int EquipEmblem_Replace = 110;
    }
}
