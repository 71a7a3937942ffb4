namespace ETModel
{
    /// <summary>
    /// Kinds of log lines: a battle log's unit lines (BattleInfo.AddLog's level) and the emblem
    /// actions the data platform logs (DA.LogEmblem, DA.LogEquipEmblem). The emblem numbers are
    /// DA's action types: 1 生成 2 重铸 3 强化 4 回退 5 吞噬, and 1 穿戴 2 卸下 3 替换 for the
    /// equip lines; which kind each command is, is read from its name. Unit's number is a guess.
    /// </summary>
    public static class LogType
    {
        public const int Unit = 1;

        public const int EmblemCompose_OK = 1;
        public const int EmblemCompose_Failed = 1;
        public const int EmblemDecom = 5;
        public const int EmblemRefine = 3;
        public const int EmblemReplaceSkill = 2;
        public const int EmblemReset = 2;
        public const int EmblemResetSave = 2;
        public const int EmblemStar = 3;
        public const int EmblemBack = 4;
        public const int EquipEmblem_TakeOn = 1;
        public const int EquipEmblem_TakeOff = 2;
        public const int EquipEmblem_Replace = 3;
    }
}
