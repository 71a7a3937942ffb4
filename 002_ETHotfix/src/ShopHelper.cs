/*
 * Returns how many units of an item the role can afford at the given price, using gold for 1001,
 * diamond for 1002, and the inventory count for any other item.
 */
using ETModel;

namespace ETHotfix
{
    [HideInHierarchy]
    public class ShopHelper : SingleComponent<ShopHelper>
    {
        public int GetMaxBuyNum(Role role, int itemId, int price)
        {
            long num = 0;
            switch (itemId)
            {
                case 1001:
                    num = role.Profile.Gold;
                    break;
                case 1002:
                    num = role.Profile.Diamond;
                    break;
                default:
                    num = role.GetItemNum(itemId);
                    break;
            }
            // Integer division rounds down, e.g. 250 gold at price 100 gives 2; price must be
            // non-zero.
            return (int)(num / price);
        }
    }
}
