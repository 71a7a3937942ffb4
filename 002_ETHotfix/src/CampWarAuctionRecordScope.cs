namespace ETHotfix
{
    /// <summary>
    /// Which auction records a query asks for ("scope"). The numbers are guessed; 0 is none of them.
    /// </summary>
    public enum CampWarAuctionRecordScope
    {
        Personal = 1,
        Faction = 2,
        World = 3,
    }
}
