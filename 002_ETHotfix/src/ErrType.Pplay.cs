namespace ETHotfix
{
    /// <summary>
    /// The play commands' errors (battles, castle, daily boss, holy items); each key is also the text key the client shows.
    /// </summary>
    public static partial class ErrType
    {
        public const string Battle_ChapterPass = nameof(Battle_ChapterPass);
        public const string Battle_MaxLevel = nameof(Battle_MaxLevel);
        public const string Castle_LevelLimit = nameof(Castle_LevelLimit);
        public const string Daily_Boss_BuyLimit = nameof(Daily_Boss_BuyLimit);
        public const string HolyItem_MaxLevel = nameof(HolyItem_MaxLevel);
        public const string HolyItem_UnLock = nameof(HolyItem_UnLock);
        public const string HolyItem_UpgradeItem_Deficiency = nameof(HolyItem_UpgradeItem_Deficiency);
    }
}
