/*
 * Adds the given value straight to FishExp, so a negative value lowers it.
 */
using ETModel;

namespace ETHotfix
{
    public static class FishEnsExtension
    {
        public static void AddFishExp(this FishEns self, int exp)
        {
            self.FishExp += exp;
        }
    }
}
