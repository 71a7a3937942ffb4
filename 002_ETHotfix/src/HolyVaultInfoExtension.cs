/*
 * A daily reset that zeroes a vault record's bought and free draw counts.
 */
using ETModel;

namespace ETHotfix
{
    public static class HolyVaultInfoExtension
    {
        public static void UpdateDaily(this HolyVaultInfo self)
        {
            self.BuyDrawTimes = 0;
            self.FreeDrawTimes = 0;
        }
    }
}
