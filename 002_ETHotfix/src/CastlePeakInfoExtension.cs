/*
 * Holds the rules for a peak-ranking record: fixed caps on free battles, god-region eligibility
 * when the region is 6, and request limits and diamond costs that grow with VIP profit values.
 * Score updates announce a promotion into region 3 or above.
 */
using ETModel;

namespace ETHotfix
{
    public static class CastlePeakInfoExtension
    {
        public static int GetMaxFreeBattleTimes(this CastlePeakInfo self)
        {
            return 5;
        }
        public static bool CheckGodQualification(this CastlePeakInfo self)
        {
            return self.Region == 6;
        }
        public static int GetGodMaxRequest(this CastlePeakInfo self)
        {
            return 5 + ((IRoleObject)self).Domain.GetProfitInt("GodRegionRequest");
        }
        public static int GetGodFreeBattle(this CastlePeakInfo self)
        {
            return 3;
        }
        public static bool CheckFreeGodBattle(this CastlePeakInfo self)
        {
            return self.GodBattleCount < self.GetGodFreeBattle();
        }
        public static int GetGodBattleDiamond(this CastlePeakInfo self)
        {
            int[] array = CommonConfig.GodRegionBattleDiamond;
            // The price is indexed by the number of battles already bought, and reads 0 past the
            // table's end. For example, a 3-entry table gives 0 once GodBuyBattle is 3.
            return self.GodBuyBattle < array.Length ? array[self.GodBuyBattle] : 0;
        }
        public static Fix64 GetVipAddition(this CastlePeakInfo self)
        {
            return ((IRoleObject)self).Domain.GetProfit("GodRegionAddition");
        }
        public static void SetScore(this CastlePeakInfo self, int region, int score)
        {
            int lastRegion = self.Region;
            self.Score = score;
            self.Region = region;
            // lastRegion is read before it is overwritten, so the horn fires only on a rise into
            // region 3 or higher. A move from region 2 to 3 announces; a move from 4 to 3 or from
            // 3 to 3 does not.
            if (region > lastRegion && region >= 3)
            {
                ((IRoleObject)self).Domain.Player.HornCastlePeak(region);
            }
        }
    }
}
