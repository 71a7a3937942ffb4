namespace ETHotfix
{
    /// <summary>
    /// The types of the area server's camp war pushes (AS2G_AREA_CAMPWAR_PUSH "type") as the game
    /// server names them; the numbers are the ones its dispatch notes (1 to 5 and 7 to 11).
    /// </summary>
    public enum CampWarLogicStatus
    {
        PrepareCountdown = 1,   // 战备倒计时
        TickTimeUpdate = 2,     // 推图时间
        VoteNews = 3,           // 选票动态
        WorldMassage = 4,       // 诏令
        DispatchNews = 5,       // 出征
        /// <summary>
        /// The player's own data changed (the member action result's self patch). Guessed: the one
        /// number the dispatch leaves, which the area server's pushes call SelfChanged.
        /// </summary>
        CancelVote = 6,
        FactionSwitch = 7,      // 阵营转制
        OfficeChange = 8,       // 官员更换
        GoodsNotify = 9,        // 拍卖上架
        PriceNotify = 10,       // 竞价通知
        Diplomacy = 11,         // 赛季入口通知
    }
}
