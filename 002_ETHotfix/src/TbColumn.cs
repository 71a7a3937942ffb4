namespace ETHotfix
{
    /// <summary>
    /// Keys of a unit row's Other column. Each is its own name, as other files read and write the same keys by their literal names.
    /// </summary>
    public static class TbColumn
    {
        public const string AllSite = "AllSite";
        public const string LimitFloor = "LimitFloor";
        public const string SkinEffects = "SkinEffects";
    }
}
