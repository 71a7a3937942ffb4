namespace ETModel
{
    /// <summary>
    /// Marker: Each shop item is sold once.
    /// </summary>
    public interface IShopSaleOnce
    {
    }
}
