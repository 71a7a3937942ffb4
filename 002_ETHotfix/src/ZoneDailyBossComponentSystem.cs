using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The zone's (cross server's) daily boss: its Version is the boss round its zone board is kept
    /// under (ZoneRankingDailyBoss), as the game server's DailyBossComponent keeps its own.
    /// </summary>
    public static partial class ZoneDailyBossComponentSystem
    {
        /// <summary>
        /// GM reset (role_oper "reset_dailyboss"): the zone board of the current round is dropped and
        /// the version moves to the round of the server time, as DailyBossComponentSystem.ResetAsync.
        /// </summary>
        public static async ETTask ResetAsync(this ZoneDailyBossComponent self)
        {
            await Api.Rank.DropAsync(RankKey.ZoneBossFirst, self.Version);
            self.Version = DailyBossConfig.GetBossStartTime(-1);
        }

        /// <summary>
        /// A game server's fight dealt damage to the boss (DailyBossComponentSystem.TryAddDamageAsync):
        /// it adds to the damage all the zone's servers dealt (ZoneWorldProfile.DailyBossDamage).
        /// </summary>
        public static async ETTask MSG_G2CS_ZONE_DAILYBOSS_ADD_DAMAGE(this ZoneDailyBossComponent self, DData args)
        {
            await ETTask.CompletedTask;
            SingleComponent<ZoneWorldComponent>.Instance.World.Zone.DailyBossDamage += args.QueryLong("damage");
        }

        /// <summary>
        /// 跨服过滤 of the zone profile sent to a merged zone's game servers: a boss round that began before
        /// the merge was fought by the zones apart, so its target and damage (ZoneWorldProfile's
        /// DailyBossTargetId and DailyBossDamage) stay out (guessed from the filter's merge time).
        /// </summary>
        public static void Filter(this ZoneDailyBossComponent self, CrossServerConfig server, DData profile, bool incremental)
        {
            if (profile != null && server.MergedTime > 0 && self.Version < server.MergedTime)
            {
                profile.Remove("p3");
                profile.Remove("p4");
            }
        }
    }
}
