using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 战区神域争夺赛: the zone's (cross server's) god region; its data is its own ZoneGod domain.
    /// </summary>
    public static partial class ZoneGodRegionComponentSystem
    {
        /// <summary>
        /// Hot reload: the season's Timer is pointed at the reloaded handler (no file holds a blessing
        /// scan for BlessTimer).
        /// </summary>
        public static void Load(this ZoneGodRegionComponent self)
        {
            self.Timer?.SetHandler(t => self.OnTimer(t));
        }

        /// <summary>
        /// The season's timer, its state the season's day. Guessed (no file lays it out): the season is
        /// the legion war's week; each day at 22:00 the seat holders get the day's reward, on the last day
        /// the season's too, and the seats are empty again for the next season.
        /// </summary>
        public static void StartTimer(this ZoneGodRegionComponent self)
        {
            self.Timer?.Dispose();
            self.Timer = ChainTimer.Create("ZoneGodRegion").SetTime(LegionWarConfig.StartTime).SetInterval(1, TimeUnitType.Weekly);
            for (int day = 1; day <= 7; day++)
            {
                self.Timer.AddNode((day - 1) * DateMgr.DayS + 22 * 3600, day);
            }
            self.Timer.SetHandler(t => self.OnTimer(t)).ConfigSkipLoop(true).ConfigSkipNode().Start();
        }

        public static void OnTimer(this ZoneGodRegionComponent self, ChainTimer timer)
        {
            if (self.Data == null)
            {
                return;
            }
            bool last = timer.State == 7;
            long time = timer.GetNodeTime();
            foreach (var pair in self.Data.Regions.GetReadOnlyData())
            {
                DData reward = new DData("rank", self.Data.Regions.GetRank(pair.Key), "time", time);
                Api.Player.Push(pair.Key, "PushZoneGodDaily", reward);
                if (last)
                {
                    Api.Player.Push(pair.Key, "PushZoneGodSeason", reward);
                }
            }
            if (last)
            {
                self.Data.Regions.Clear();
                self.BusyList.Clear();
                self.Data.SaveAsync().Coroutine();
            }
        }

        /// <summary>
        /// 跨服过滤 of the zone profile sent to a merged zone's game servers: the god region keeps its
        /// data in its own ZoneGod domain, not in the zone profile, so none of the profile's keys is
        /// its to keep out (guessed: no file sets a god region key in ZoneWorldProfile).
        /// </summary>
        public static void Filter(this ZoneGodRegionComponent self, CrossServerConfig server, DData profile, bool incremental)
        {
        }
    }
}
