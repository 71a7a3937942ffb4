namespace ETModel
{
    /// <summary>
    /// Marker: Bought in the shop with real money (a gift the player can purchase).
    /// </summary>
    public interface IShopPurchasable
    {
    }
}
