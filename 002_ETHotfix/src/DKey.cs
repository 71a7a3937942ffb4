namespace ETHotfix
{
    /// <summary>
    /// Field names of the results sent to the client and of the play records kept in DData.
    /// </summary>
    public static class DKey
    {
        // Guessed as the name itself (no reader in the first commit shows another).
        public const string AcceptedLayers = "AcceptedLayers";
        public const string AcceptedScore = "AcceptedScore";
        public const string Accounted = "Accounted";
        public const string Action = "Action";
        public const string Actions = "Actions";
        public const string Best = "Best";
        public const string Bonus = "Bonus";
        public const string Day = "Day";
        public const string Id = "Id";
        public const string Item = "Item";
        public const string Layers = "Layers";
        public const string MaxCombo = "MaxCombo";
        public const string No = "No";
        public const string Num = "Num";
        public const string RankDate = "RankDate";
        public const string ResultDb = "ResultDb";
        public const string Score = "Score";
        public const string Seed = "Seed";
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
