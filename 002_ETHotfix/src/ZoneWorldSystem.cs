/*
 * Keeps the cross-server zone world in step with its dists. Init creates the world and calls Load,
 * which moves the zone's first and last day-start times forward from the configured main and last
 * dists; SyncDistTime overwrites them when one of those dists reports. On each LateUpdate a dirty
 * world sends an incremental export to all dists, then is flushed and saved. SyncRemote and
 * MSG_G2CS_WORLD_LOAD_DATA send one dist a full copy instead. On merged servers, exports are
 * filtered by merge time before they are sent.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ZoneWorldLateUpdateSystem : LateUpdateSystem<ZoneWorldComponent>
    {
        public override void LateUpdate(ZoneWorldComponent self)
        {
            ZoneWorldSystem.LateUpdate(self);
        }
    }


    [ObjectSystem]
    public class ZoneWorldLoadSystem : LoadSystem<ZoneWorldComponent>
    {
        public override void Load(ZoneWorldComponent self)
        {
            ZoneWorldSystem.Load(self);
        }
    }

    public static class ZoneWorldSystem
    {
        public static async ETTask Init(this ZoneWorldComponent self)
        {
            // The world must exist before Load, LateUpdate or any export touches self.World.
            // LateUpdate and SyncRemote check for null, but Load does not.
            self.World = await ServerDomain.Create<ZoneWorld>();

            const int DATA_VERSION = 1;
            // Only the data version number is stamped; no data is converted when it differs.
            if (self.World.Misc.DataVersion != DATA_VERSION)
            {
                self.World.Misc.DataVersion = DATA_VERSION;
            }

            Load(self);
        }

        public static void Load(this ZoneWorldComponent self)
        {
            CrossServerConfig crossConfig = App.Config.CrossServer;

            GameServerConfig mainConfig = crossConfig.MainDistConfig;
            if (mainConfig != null)
            {
                // Times only move forward. A stored ZoneFirstTime of 0 with a main dist opened
                // mid-day becomes that day's start, while a later stored value is kept.
                int mainTime = DateMgr.Game.GetDayStartTime((long)mainConfig.OpenTime);
                if (self.World.Zone.ZoneFirstTime < mainTime)
                {
                    self.World.Zone.ZoneFirstTime = mainTime;
                }
            }

            GameServerConfig lastConfig = crossConfig.LastDistConfig;
            if (lastConfig != null)
            {
                int lastTime = DateMgr.Game.GetDayStartTime((long)lastConfig.OpenTime);
                if (self.World.Zone.ZoneLastTime < lastTime)
                {
                    self.World.Zone.ZoneLastTime = lastTime;
                }
            }
        }

        /// <summary>
        /// Unlike Load, this assigns unconditionally, so the time can move backward. If one dist is
        /// both main and last, both times are set.
        /// </summary>
        public static void SyncDistTime(this ZoneWorldComponent self, int dist, long dayStartTime)
        {
            CrossServerConfig crossConfig = App.Config.CrossServer;
            if (dist == crossConfig.MainDist)
            {
                self.World.Zone.ZoneFirstTime = dayStartTime;
            }

            if (crossConfig.LastDistConfig != null && crossConfig.LastDistConfig.DistId == dist)
            {
                self.World.Zone.ZoneLastTime = dayStartTime;
            }
        }

        public static async ETTask Unload(this ZoneWorldComponent self)
        {
            Log.EventYellow("等待保存战区服数据。");
            // RecycleAsync completes at once, so the wait here is only between the two log
            // messages.
            await RecycleAsync(self);
            Log.EventYellow("战区服数据保存完毕。");
        }

        public static void LateUpdate(this ZoneWorldComponent self)
        {
            // 原服回库
            if (self.World != null && self.World.IsDirty)
            {
                // Runs every frame but does work only when the world is dirty, so an unchanged
                // world costs a single check.
                SyncToReomte(self.World);
                self.World.Flush();
                GameWorldSystem.Save(self.World);
            }
        }

        private static async ETTask RecycleAsync(this ZoneWorldComponent self)
        {
            await ETTask.CompletedTask;
        }

        public static void SyncToReomte(this ZoneWorld self)
        {
            // The incremental export is posted to all dists with command 7036. A null export,
            // meaning nothing to send or App not ready, posts nothing.
            DData data = self.ExportToRemote(true);
            if (data != null)
            {
                Api.Zone.PostDists(7036, data, 0);
            }
        }

        public static void SyncRemote(this ZoneWorldComponent self, int dist)
        {
            // The full export goes to one dist via command 7035. A missing world or a null export
            // sends nothing.
            DData repica = self.World?.ExportToRemote(false);
            if (repica != null)
            {
                Api.Zone.PostDist(dist, 7035, repica);
            }
        }

        private static DData ExportToRemote(this ZoneWorld self, bool incremental)
        {
            // An export made before App.IsReady is discarded and null is returned.
            DData result = self.ExportToReplica(incremental);
            if (result == null || !App.IsReady)
            {
                return null;
            }

            CrossServerConfig crossConfig = App.Config.CrossServer;
            // Unmerged servers send the replica as is; only merged servers filter the profile
            // section "p2".
            if (!crossConfig.IsMerged)
            {
                return result;
            }

            // 跨服过滤
            DData profile = result.QueryData("p2") ?? new DData(); // an incremental export holds no "p2" when the profile did not change
            SingleComponent<ZoneWorldComponent>.Instance.Filter(crossConfig, profile, incremental);
            // If filtering empties p2, TrySetData removes the key. If nothing else remains in the
            // export, the whole export becomes null.
            TrySetData(result, "p2", profile);

            if (result.Count <= 0)
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Filters keys p5 and p6 by the merge time, then lets the god-region and daily-boss
        /// components filter their own parts of the same profile in place.
        /// </summary>
        private static void Filter(this ZoneWorldComponent self, CrossServerConfig server, DData profile, bool incremental)
        {
            server.FilterWorldKey(profile, server.MergedTime, "p5", incremental);
            server.FilterWorldKey(profile, server.MergedTime, "p6", incremental);

            ZoneGodRegionComponentSystem.Filter(SingleComponent<ZoneGodRegionComponent>.Instance, server, profile, incremental);
            ZoneDailyBossComponentSystem.Filter(SingleComponent<ZoneDailyBossComponent>.Instance, server, profile, incremental);
        }

        /// <summary>
        /// An empty value removes its key instead of being stored as an empty DData.
        /// </summary>
        private static void TrySetData(DData result, string key, DData value)
        {
            if (value.Count == 0)
            {
                result.Remove(key);
            }
            else
            {
                result.Set(key, value);
            }
        }

        public static async ETTask MSG_G2CS_WORLD_LOAD_DATA(this ZoneWorldComponent self, DData args)
        {
            // A missing dist arg defaults to 0, and the full replica is posted to that dist.
            int dist = args.QueryInt("dist", 0);
            self.SyncRemote(dist);
        }
    }

}
