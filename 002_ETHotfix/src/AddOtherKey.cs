namespace ETHotfix
{
    /// <summary>
    /// Keys a buff adds to a unit's battle data. Each is its own name, as other files read and write the same keys by their literal names.
    /// </summary>
    public static class AddOtherKey
    {
        public const string AccumulateCount = "AccumulateCount";
        public const string DamageLimit = "DamageLimit";
        public const string LowHpLine = "LowHpLine";
    }
}
