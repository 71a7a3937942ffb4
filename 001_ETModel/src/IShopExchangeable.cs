namespace ETModel
{
    /// <summary>
    /// Marker: Exchanged in the shop for items.
    /// </summary>
    public interface IShopExchangeable
    {
    }
}
