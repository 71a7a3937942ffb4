/*
 * Merges the zones grouped under this cross server into it. It first turns the group's zone ids
 * into cross-server configs, logging and skipping any id with no config, and stops with a log if
 * none are left. It then merges ranks, red packets and destiny arena in that order. Each merge is
 * awaited before the next begins, and a component with no running instance is skipped without a
 * log.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class ZoneMergeComponentSystem
    {
        /// <summary>
        /// Folds the zones merged into this one (ZoneConfigCategory's group of this cross server) into
        /// its plays, one play after another: ranks, red packets, destiny arena.
        /// </summary>
        public static async ETTask Execute(this ZoneMergeComponent self)
        {
            CrossServerConfig target = App.Config.CrossServer;
            List<int> group = ZoneConfigCategory.Instance.GetGroup(target.Id);
            var sources = new List<CrossServerConfig>();
            // A missing group is treated as an empty one.
            if (group != null)
            {
                foreach (int zone in group)
                {
                    CrossServerConfig source = CrossServerConfigCategory.Instance.Get(zone);
                    if (source == null)
                    {
                        Log.EventRed($"战区 [{target.Id}] 合并时找不到战区 [{zone}] 的配置");
                        continue;
                    }
                    sources.Add(source);
                }
            }
            // Reached when the group is missing, empty, or lists only zones without configs.
            if (sources.Count == 0)
            {
                Log.EventRed($"战区 [{target.Id}] 没有需要合并的战区");
                return;
            }

            if (SingleComponent<ZoneRankComponent>.Instance != null)
            {
                await SingleComponent<ZoneRankComponent>.Instance.MergeAsync(target, sources);
            }
            if (SingleComponent<ZoneRedPacketComponent>.Instance != null)
            {
                await SingleComponent<ZoneRedPacketComponent>.Instance.MergeAsync(target, sources);
            }
            if (SingleComponent<ZoneDestinyArenaComponent>.Instance != null)
            {
                await SingleComponent<ZoneDestinyArenaComponent>.Instance.MergeAsync(target, sources);
            }
        }
    }
}
