/*
 * Loads zone definitions and merge records from two JSON configs and answers lookups across both.
 * Initialize must run before any lookup. It reads live zones into m_Configs, then reads merged
 * zones into m_Merged, copying each merge time onto the zone it was merged into. Finally it
 * indexes merged zone ids by their target in m_Groups. Get checks live zones before merged ones,
 * and Validate rejects an id found in both tables.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    public class ZoneConfigCategory
    {
        /// <summary>
        /// Created eagerly, but its maps stay null until Initialize is called.
        /// </summary>
        public static ZoneConfigCategory Instance = new ZoneConfigCategory();
        private Dictionary<int, ZoneConfig> m_Configs;
        private Dictionary<int, ZoneConfig> m_Merged; // 被合服
        private Dictionary<int, List<int>> m_Groups; // 主服

        public void Initialize()
        {
            var zones = ConfigHelper.GetJsonDatas("Cluster/ZoneConfig");
            m_Configs = new Dictionary<int, ZoneConfig>(zones.Length);
            foreach (var zone in zones)
            {
                // Live zones start with Time and Merged at 0; only a later merge record can set
                // Time.
                ZoneConfig config = new ZoneConfig
                {
                    Time = 0,
                    Merged = 0,
                    Zone = zone.QueryInt("zone", 0),
                    Dists = zone.QueryIntArray("dists", false)
                };
                m_Configs.Add(config.Zone, config);
            }

            {
                var merges = ConfigHelper.GetJsonDatas("Cluster/MergedZoneConfig");
                if (merges != null)
                {
                    m_Merged = new Dictionary<int, ZoneConfig>(merges.Length);
                    foreach (var zone in merges)
                    {
                        ZoneConfig config = new ZoneConfig
                        {
                            Time = DateMgr.Game.GetTime(zone.QueryString("time", null), "yyyyMMddHHmmss"),
                            Merged = zone.QueryInt("merged", 0),
                            Zone = zone.QueryInt("zone", 0),
                            Dists = zone.QueryIntArray("dists", false)
                        };
                        m_Merged.Add(config.Zone, config);
                        // The merge time is copied onto the target zone. If several zones merge
                        // into the same target, the last record read sets its Time.
                        if (m_Configs.TryGetValue(config.Merged, out var c))
                        {
                            c.Time = config.Time;
                        }
                    }
                }
                else
                {
                    // An empty map keeps later loops and lookups free of null checks when no merge
                    // file exists.
                    m_Merged = new Dictionary<int, ZoneConfig>(0);
                }
            }

            m_Groups = new Dictionary<int, List<int>>();
            foreach (var zone in m_Merged.Values)
            {
                // Maps each target zone to the zones merged into it; zones 5 and 6 merged into 2
                // give 2 → [5, 6].
                CollectionHelper.Add(m_Groups, zone.Merged, zone.Zone);
            }
        }

        public void Validate()
        {
            foreach (var kv in m_Merged)
            {
                // An id may appear in only one table, since Get would otherwise always return the
                // live entry.
                if (m_Configs.ContainsKey(kv.Key))
                {
                    throw new ArgumentException($"{nameof(ZoneConfig)} of {kv.Key} is already exist!");
                }
            }
        }

        public ZoneConfig Get(int id)
        {
            if (m_Configs.TryGetValue(id, out var config))
            {
                return config;
            }

            // Merged zones are reached only when no live zone has the id.
            if (m_Merged.TryGetValue(id, out config))
            {
                return config;
            }

            return default;
        }

        /// <summary>
        /// 获取所有合过来的区服Id
        /// </summary>
        public List<int> GetGroup(int id)
        {
            // Null when no zone was merged into this id.
            if (m_Groups.TryGetValue(id, out var c))
            {
                return c;
            }

            return default;
        }
    }

    public class ZoneConfig
    {
        public int Zone;                  // 原区服Id
        public int[] Dists;               // 区服分布
        public int Merged;                // 合服Id
        public long Time;                 // 合服时间
        public bool IsMerged
        {
            // Only a positive Merged counts as merged, so 0 and negative values do not.
            get { return Merged > 0; }
        }
        public int LastDist
        {
            get
            {
                // Returns the last element using index-from-end, or 0 when Dists is empty.
                return Dists.Length == 0 ? 0 : Dists[^1];
            }
        }
    }
}
