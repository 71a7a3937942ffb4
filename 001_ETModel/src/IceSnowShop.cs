/*
 * Theme marked IShopPurchasable that adds no state of its own.
 */
namespace ETModel
{
    public class IceSnowShop : Theme, IShopPurchasable
    {
        public IceSnowShop(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }
}
