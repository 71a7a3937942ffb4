/*
 * Loads destiny arena extra daily rank rows keyed by day and publishes the category through
 * Instance at EndInit.
 */
using System;
using ETModel;

namespace ETHotfix
{
    [Config(-1073741568)]
    public class ZoneDestinyArenaExtraDailyRankConfigCategory: ACategory<ZoneDestinyArenaExtraDailyRankConfig>
    {
        public static ZoneDestinyArenaExtraDailyRankConfigCategory Instance;

        public ZoneDestinyArenaExtraDailyRankConfig GetByDay(int day)
        {
            // Subtracts 14 only once: day 15 reads row 1 and day 28 reads row 14, but day 29 asks
            // for row 15. Days up to 14 are used as given.
            if (day > 14)
            {
                day -= 14;
            }

            return Get(day);
        }

        public override Type ConfigType
        {
            get { return typeof(ZoneDestinyArenaExtraDailyRankConfig); }
        }

        public override string ConfigFile
        {
            get { return "DestinyArena/ZoneDestinyArenaExtraDailyRankConfig"; }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
