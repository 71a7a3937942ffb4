namespace ETHotfix
{
    /// <summary>
    /// The rank boards by their type number (ARankHandler.Type).
    /// </summary>
    public enum RankTypeEnum
    {
        /// <summary>
        /// 家园守卫排行 (RankingHomeGuard)
        /// </summary>
        HomeGuard = 24,
    }
}
