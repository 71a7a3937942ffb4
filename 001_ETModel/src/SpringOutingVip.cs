/*
 * IceSnowVip subtype, so it inherits IShopPurchasable; it adds nothing.
 */
namespace ETModel
{
    public class SpringOutingVip : IceSnowVip
    {
        public SpringOutingVip(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }
}
