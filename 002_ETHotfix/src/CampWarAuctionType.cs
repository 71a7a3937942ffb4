namespace ETHotfix
{
    /// <summary>
    /// 拍卖类型 (AreaCampWarAuctionLot.AuctionType): the faction's auction is 1, as the game server's
    /// delivery mail reads it; the world auction is the other one.
    /// </summary>
    public enum CampWarAuctionType
    {
        FACTION = 1,
        WORLD = 2,
    }
}
