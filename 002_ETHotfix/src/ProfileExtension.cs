/*
 * Extension methods for profile-level data. They keep a rolling seven-day activity window on
 * PlayerProfile, reset login-time counters on SerProfileInfo, and track the best hero power per
 * race and across the zone for a Role.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public static class ProfileExtension
    {
        /// <summary>
        /// Keeps 7 slots covering days currentDay-7 to currentDay-1. Returns without changes if
        /// that end day was already reached. Otherwise it shifts left by the gap n (capped at 7)
        /// and zeroes the last n slots. Example: stored end 10, currentDay 13 gives an expected end
        /// of 12 and n=2, so there are 5 kept values. A daily record for day 12 lands at index
        /// 12-6=6. It is placed only if it falls after the old end and inside the window.
        /// </summary>
        public static void UpdateRecent7DaysActiveHistory(this PlayerProfile self, DailyData daily, int currentDay)
        {
            var values = self.Recent7DaysActiveValues;
            var expectedEndDay = currentDay - 1;
            var actualEndDay = 0;
            if (values is null)
            {
                values = new int[7];
            }
            else
            {
                actualEndDay = self.Recent7DaysActiveEndDay;
                if (expectedEndDay <= actualEndDay)
                {
                    return;
                }

                var n = Math.Min(expectedEndDay - actualEndDay, 7);
                var m = 7 - n;
                if (m > 0)
                {
                    Array.Copy(values, n, values, 0, m);
                }
                Array.Clear(values, m, n);
            }
            var startDay = currentDay - 7; // [expectedEndDay - 6, expectedEndDay]
            var day = daily.Day;
            if (day > actualEndDay && day >= startDay && day <= expectedEndDay)
            {
                values[day - startDay] = daily.Active;
            }
            self.Recent7DaysActiveEndDay = expectedEndDay;
            self.Recent7DaysActiveValues = values;
        }

        #region Update

        public static void Balance(this SerProfileInfo self)
        {

        }


        /// <summary>
        /// Zeroes both diamond counters. If the "_cp" key is present, it removes the key and resets
        /// the creation time to now, so the reset happens once per key.
        /// </summary>
        public static void Login(this SerProfileInfo self)
        {
            self.GainDiamond = 0;
            self.UseDiamond = 0;
            if (self.ContainsKey("_cp"))
            {
                self.Remove("_cp");
                self.Domain.CreateTime = DateMgr.Game.Now;  //cp的特殊处理
            }
        }
        #endregion

        /// <summary>
        /// Only Army-type units whose config is a hero count. The zone-wide best is checked only
        /// after the race best is strictly beaten.
        /// </summary>
        public static void TrySetMaxHeroPower(this Role self, UnitEns unit)
        {
            if ((UnitEnsType)unit.Type != UnitEnsType.Army) return;
            var unitId = unit.UnitId;
            var power = unit.Power;
            var cfg = UnitConfigCategory.Instance.Get(unitId);
            if (cfg == null || !cfg.IsHero) return;
            var race = (int)cfg.UnitRace;
            var serProfile = self.SerProfile;
            if (power > serProfile.GetRankHeroPower(race))
            {
                serProfile.SetRankHeroPower(race, power);
                self.Figure.SetRaceHero(race, unitId);
                self.SetHeroPowerRankDirty(race);
                if (power > serProfile.RankZoneHeroPower)
                {
                    serProfile.RankZoneHeroPower = power;
                    self.Figure.ZoneHero = unitId;
                    self.SetActionDirty(2);
                }
            }
            
        }
    }
}
