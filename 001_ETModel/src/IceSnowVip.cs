/*
 * Theme marked IShopPurchasable with no added state; SpringOutingVip builds on it.
 */
namespace ETModel
{
    public class IceSnowVip : Theme, IShopPurchasable
    {
        public IceSnowVip(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }
}
