using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The dist's side of the zone cup (its client timer: version and round) and of the zone dan
    /// (its weekly season, joining the zone's dan list).
    /// </summary>
    public static partial class CupMatchSystem
    {
        // 跨服段位赛的解锁id (PlayerExtension.5 joins the dan on it, ZoneRankingDan ranks by it).
        private const int ZoneDanUnlock = 103;

        public static void Awake(this CupMatchComponent self)
        {
            self.Timer?.Dispose();
            self.Timer = ZoneCupConfig.StartClient(OnTimer);
        }

        /// <summary>
        /// The timer's handler holds no state, so a hotfix reload only points it at the reloaded one.
        /// </summary>
        public static void Load(this CupMatchComponent self)
        {
            self.Timer?.SetHandler(OnTimer);
        }

        private static void OnTimer(ChainTimer timer)
        {
            // The dist only reads the timer's state (GetRound) and version (StartTime).
        }

        public static int GetRound(this CupMatchComponent self)
        {
            return ZoneCupState.GetRound(self.Timer.State);
        }

        /// <summary>
        /// The dan season is the week (ZoneDanConfig's timer runs by week), its version the week's start.
        /// </summary>
        public static long GetDanSeason(this CupMatchComponent self)
        {
            return ZoneDanConfig.GetTimeVersion();
        }

        /// <summary>
        /// Puts an unlocked role on the zone's dan list of this season (the zone adds it once, at
        /// the starting score).
        /// </summary>
        public static void TryJoinZoneDan(this CupMatchComponent self, Role role)
        {
            if (!role.IsUnlock(ZoneDanUnlock) || !ZoneDanInfoExtension.InSeason())
            {
                return;
            }
            long season = self.GetDanSeason();
            Api.Zone.SendZone(season, IMSGID.CMD_G2CS_ZONEDAN_JOIN, new DData("iid", role.ActorId, "version", season)).Coroutine();
        }

        /// <summary>
        /// Brings the role's cup flag up to date: it may join while the dan is unlocked and in season.
        /// </summary>
        public static void Sync(this CupMatchComponent self, Role role, bool updated = false)
        {
            bool canJoin = role.IsUnlock(ZoneDanUnlock) && ZoneDanInfoExtension.InSeason();
            if (updated || role.ZoneCup.CanJoin != canJoin)
            {
                role.ZoneCup.CanJoin = canJoin;
            }
        }
    }
}
