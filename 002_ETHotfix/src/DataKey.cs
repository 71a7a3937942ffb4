namespace ETHotfix
{
    /// <summary>
    /// Keys of the DData the code builds and reads: an entity's stored fields (the same keys its
    /// Model class reads: Num, Level, Quality, Step, RollbackRecord) and the fields of requests
    /// and results.
    /// </summary>
    public static class DataKey
    {
        // Keys with no reader in the Model are guessed as the name itself.
        public const string ActorId = "ActorId";
        public const string Bonus = "Bonus";
        public const string Index = "Index";
        public const string Level = "lv";
        public const string Name = "Name";
        public const string Num = "num";
        public const string Power = "Power";
        public const string Quality = "Q";
        public const string RollbackRecord = "p5";
        public const string Step = "step";
        public const string assignments = "assignments";
        public const string ctx = "ctx";
        public const string id = "id";
        public const string iswin = "iswin";
        public const string l = "l";
        public const string result = "result";
        public const string snapshot = "snapshot";
        public const string t = "t";
        public const string tc = "tc";
        public const string team = "team";
        public const string ti = "ti";
        public const string v = "v";
    }
}
