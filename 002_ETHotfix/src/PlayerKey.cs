namespace ETHotfix
{
    /// <summary>
    /// The keys of the commands' arguments and answers, by the names the job trial and item commands use.
    /// Each is the key the battle arguments read (BaseBattleArgs: "seed", "isWin"; BattleArgs_JobTrial:
    /// "jt", "chapter", "lv") or the other commands write out ("isJump", "bonus", "id"); "auto" is guessed.
    /// </summary>
    public static class PlayerKey
    {
        public const string Auto = "auto";
        public const string Bonus = "bonus";
        public const string Chapter = "chapter";
        public const string Id = "id";
        public const string IsJump = "isJump";
        public const string IsWin = "isWin";
        public const string JT = "jt";
        public const string Lv = "lv";
        public const string Seed = "seed";
    }
}
