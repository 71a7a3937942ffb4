/*
 * Handles a training-camp record's daily and weekly resets and its purchase arithmetic. The daily
 * reset clears the snatch counts. The weekly reset also drops the service and camp choice and ends
 * any running training through StopTrain. The number of extra snatches that can be bought is the
 * base cost table's length plus a VIP profit value. Each purchase price is chosen by
 * ExtraSnatchTimes, first from the base table and then from the VIP table.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public static class CastleTrainCampInfoExtension
    {
        public static void UpdateDaily(this CastleTrainCampInfo self)
        {
            self.SnatchTimes = 0;
            self.ExtraSnatchTimes = 0;
            self.Lossless = false;
        }

        public static void UpdateWeek(this CastleTrainCampInfo self)
        {
            self.Service = 0;
            self.Camp = 0;
            self.CampTransferTimes = 0;
            self.StopTrain();
        }

        public static int GetMaxSnatchTimes(this CastleTrainCampInfo self)
        {
            return 1 + self.ExtraSnatchTimes;
        }
        public static void StopTrain(this CastleTrainCampInfo self)
        {
            // A Time above zero marks a running session. When it is 0, the other training fields
            // are left untouched.
            if (self.Time > 0L)
            {
                self.Time = 0L;
                self.Seat = 0;
                self.Addition = (Fix64)0;
                self.IsDouble = false;
                self.IsVip = false;
            }
        }
        public static int GetService(this CastleTrainCampInfo self, World world = null)
        {
            int service = self.Service;
            // A stored service takes priority. Otherwise the service is derived from the owner's
            // level in the given world, which defaults to GameWorld.I.
            if (service > 0) return service;

            if (world == null) world = GameWorld.I;
            return AreaTrainConfig.GetService(((IRoleObject)self).Domain.Level, world);
        }
        public static int GetMaxChangeCampNum(this CastleTrainCampInfo self)
        {
            return 2;
        }
        public static Fix64 GetVipAddition(this CastleTrainCampInfo self)
        {
            return ((IRoleObject)self).Domain.ProfitData.GetAttr("TrainCampAddition");
        }
        public static int GetBuyBattleNum(this CastleTrainCampInfo self)
        {
            return CommonConfig.CastleTrainCampBuyBattle.Length + ((IRoleObject)self).Domain.GetProfitInt("TrainCampVipBuyNum");
        }
        public static int GetLeftBuyBattle(this CastleTrainCampInfo self)
        {
            // The result is clamped at zero, so a limit of 5 with 6 already bought reports 0 and
            // not -1.
            return Math.Max(0, self.GetBuyBattleNum() - self.ExtraSnatchTimes);
        }
        public static bool CanBuyBattle(this CastleTrainCampInfo self)
        {
            return self.ExtraSnatchTimes < self.GetBuyBattleNum();
        }
        public static int GetBuyBattleDiamond(this CastleTrainCampInfo self)
        {
            int buyNum = self.ExtraSnatchTimes;
            int defLength = CommonConfig.CastleTrainCampBuyBattle.Length;
            if (buyNum < defLength)
            {
                return CommonConfig.CastleTrainCampBuyBattle[buyNum];
            }
            else
            {
                // Past the base table, the VIP table is used and clamped to its last entry. With a
                // base length of 3 and a VIP length of 2: buyNum 3 uses VIP[0], 4 uses VIP[1], and
                // 7 also uses VIP[1].
                buyNum = Math.Min(buyNum - defLength, CommonConfig.CastleTrainCampVipBuyBattle.Length - 1);
                return CommonConfig.CastleTrainCampVipBuyBattle[buyNum];
            }
        }
    }
}
