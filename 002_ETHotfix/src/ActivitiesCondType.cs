namespace ETHotfix
{
    /// <summary>
    /// What an activity's CondType/CondValue test (ActivitiesConfig.CondType is an int). It follows
    /// ThemesConfig.ThemeCond in one numbering, since ActivityUnlock checks both. The first commit
    /// ships no config data: the numbers are a guess, in order.
    /// </summary>
    public static class ActivitiesCondType
    {
        public const int PassLevel = 3;         // passed main level at least CondValue
        public const int PassExtraLevel = 4;    // passed the extra level CondValue
    }
}
