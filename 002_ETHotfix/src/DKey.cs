namespace ETHotfix
{
    /// <summary>
    /// Field names of the results sent to the client and of the play records kept in DData.
    /// </summary>
    public static class DKey
    {
        // These keys read the client's command arguments, which every other command names in
        // camelCase ("id", "num", "no", "seed", "item", "isWin", "level"...), and the bonus the
        // results send ("bonus").
        public const string Bonus = "bonus";
        public const string Boss = "boss";
        public const string Cond = "cond";
        public const string Id = "id";
        public const string IsJump = "isJump";
        public const string IsWin = "isWin";
        public const string Item = "item";
        public const string Level = "level";
        public const string No = "no";
        public const string Num = "num";
        public const string Pool = "pool";
        public const string Seed = "seed";
        public const string Task = "task";
        public const string Theme = "theme";

        // Guessed as the name itself (no reader in the first commit shows another).
        public const string AcceptedLayers = "AcceptedLayers";
        public const string AcceptedScore = "AcceptedScore";
        public const string Accounted = "Accounted";
        public const string Action = "Action";
        public const string Actions = "Actions";
        public const string Best = "Best";
        public const string Day = "Day";
        public const string Layers = "Layers";
        public const string MaxCombo = "MaxCombo";
        public const string RankDate = "RankDate";
        public const string ResultDb = "ResultDb";
        public const string Score = "Score";
        public const string Start = "Start";
        public const string StepDays = "StepDays";
        public const string Time = "Time";
        public const string Token = "Token";
        public const string TotalInvincible = "TotalInvincible";
        public const string Version = "Version";
        public const string cards = "cards";
        public const string dimiss = "dimiss";
        public const string items = "items";
        public const string num = "num";
        public const string states = "states";
    }
}
