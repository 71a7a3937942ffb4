namespace ETHotfix
{
    /// <summary>
    /// What an auction delivery from the area server carries (CampWarAuctionDeliveryData.Type): a
    /// won lot, a refunded deposit or a guard's dividend. The numbers are guessed.
    /// </summary>
    public enum CampWarAuctionAssetType
    {
        Lot = 1,
        Refund = 2,
        Dividend = 3,
    }
}
