namespace ETHotfix
{
    /// <summary>
    /// Record types (see RecordKey) of a role's draws and summons.
    /// </summary>
    public static class RoleRecord
    {
        // The draw commands count a single draw under 1004 and a ten draw under 1005
        // (CMD_DRAW_START), and the total counts Draw5 records ten times each: Draw10 is taken for
        // 1004 and Draw5 for 1005. Summon is guessed, after the record types of RecordKey.
        public const int Draw10 = 1004;
        public const int Draw5 = 1005;
        public const int Summon = 1795;
    }
}
