using ETModel;

namespace ETHotfix
{
    public static partial class LadderComponentSystem
    {
        /// <summary>
        /// After a hotfix reload: sets the repeating timers again (as Init does), so they run the
        /// reloaded code. Before Init has loaded the teams there is nothing to set.
        /// </summary>
        public static void Load(this LadderComponent self)
        {
            if (self.Teams == null)
            {
                return;
            }
            self.ClearRepeats();

            long time = DateMgr.Game.Now;
            {
                long ts = DateMgr.Game.GetDayStartTime(time);
                long tt = time == ts ? 0 : ts + 86400 - time;
                self.Repeat(tt * 1000, 86400000, self.OnDailyEvent);
            }
            {
                long ts = DateMgr.Game.GetWeekStartTime();
                long tt = time == ts ? 0 : ts + 604800 - time;
                self.Repeat(tt * 1000, 604800000, self.OnWeeklyEvent);
            }
            int sec = RandomX.I.Next(60);
            self.Repeat(sec * 1000, 180000, self.OnScanEvent);
        }
    }
}
