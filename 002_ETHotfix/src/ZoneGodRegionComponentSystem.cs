using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 战区神域争夺赛: the zone's (cross server's) god region; its data is its own ZoneGod domain.
    /// </summary>
    public static partial class ZoneGodRegionComponentSystem
    {
        /// <summary>
        /// Hot reload: the season's Timer and the blessing scan (BlessTimer) would be pointed at the
        /// reloaded handlers; no file holds those handlers or makes the timer, so there is none to
        /// re-point (guessed from ZoneDestinyArenaComponentSystem.Load).
        /// </summary>
        public static void Load(this ZoneGodRegionComponent self)
        {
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
