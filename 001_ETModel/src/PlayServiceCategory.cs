/*
 * Indexes play-service configs two ways from an array of DData rows: by each row's "service" value
 * into Group objects, and by each config's generated Id into one flat map. The constructor first
 * places every row in a group, creating a Group the first time a service value appears. Each
 * PlayServiceConfig is built against its Group, so it can number itself and claim dists in that
 * group's shared set. Only after all rows are grouped is the flat Id map filled from the groups.
 * Lookups use the flat map for a known Id, or a Group to find the config serving a dist or to
 * filter by area.
 */
using System.Collections.Generic;

namespace ETModel
{
    public class PlayServiceCategory
    {
        public ICollection<int> Services
        {
            get { return m_Services.Keys; }
        }
        public int ServiceCount
        {
            get { return m_Services.Count; }
        }
        public int Count
        {
            get { return m_Configs.Count; }
        }
        public ICollection<int> Keys
        {
            get { return m_Configs.Keys; }
        }
        public ICollection<PlayServiceConfig> Values
        {
            get { return m_Configs.Values; }
        }

        /// <summary>
        /// Groups keyed by the "service" value read from each row.
        /// </summary>
        private readonly Dictionary<int, Group> m_Services = new Dictionary<int, Group>();
        /// <summary>
        /// Flat map from config Id to config, covering every config in every group.
        /// </summary>
        private readonly Dictionary<int, PlayServiceConfig> m_Configs = new Dictionary<int, PlayServiceConfig>();

        public PlayServiceCategory(DData[] datas)
        {
            if (datas != null)
            {
                foreach (var data in datas)
                {
                    // Rows with no "service" field fall back to type 0, so they all share one
                    // group.
                    var type = data.QueryInt("service", 0);
                    if (!m_Services.TryGetValue(type, out var group))
                    {
                        group = new Group(type);
                        m_Services.Add(type, group);
                    }

                    // Row order matters here: a config's No is taken from the group's Count before
                    // it is added, so the first row of a service gets No 1, the second No 2, and
                    // so on.
                    group.Add(data);
                }

                // Every row yields exactly one config, so the flat map is pre-sized to the row
                // count.
                m_Configs.EnsureCapacity(datas.Length);
                foreach (var kv in m_Services.Values)
                {
                    // Ids are Service * 1000 + No, so the second row of service 3 is stored under
                    // 3002; Dictionary.Add throws if two configs produce the same Id.
                    foreach (var kv2 in kv.Datas)
                    {
                        // id是唯一的，所以不用判断
                        m_Configs.Add(kv2.Key, kv2.Value);
                    }
                }
            }
        }

        /// <summary>
        /// 直接通过serviceId获取服务器配置
        /// </summary>
        public PlayServiceConfig Get(int serviceId)
        {
            // Returns null when no config has this Id.
            if (m_Configs.TryGetValue(serviceId, out var result))
            {
                return result;
            }

            return default;
        }

        /// <summary>
        /// 通过类型和分组获取匹配服
        /// </summary>
        /// <param name="type">服务类型</param>
        /// <param name="distId">区服Id</param>
        public PlayServiceConfig GetGameService(int type, int distId)
        {
            // An unknown service type gives null rather than throwing.
            if (!m_Services.TryGetValue(type, out var group))
            {
                return default;
            }

            // A dist enters a config's Dists only if the group's shared set accepts it as new, so
            // at most one config in a group can match.
            return group.GetDist(distId);
        }

        /// <summary>
        /// 通过类型和分组获取匹配服
        /// </summary>
        /// <param name="type">服务类型</param>
        /// <param name="areaId">大区Id</param>
        public IEnumerable<PlayServiceConfig> GetAreaServices(int type, int areaId)
        {
            // This is a lazy iterator: an unknown type yields an empty sequence, not null. Configs
            // without an Area never match.
            if (m_Services.TryGetValue(type, out var group))
            {
                foreach (var value in group.Values)
                {
                    if (value.IsArea(areaId))
                        yield return value;
                }
            }
        }

        /// <summary>
        /// 通过类型和分组获取匹配服
        /// </summary>
        /// <param name="areaId">大区Id</param>
        public IEnumerable<PlayServiceConfig> GetAreaServices(int areaId)
        {
            // Scans every group regardless of service type and yields configs in group-then-config
            // enumeration order.
            foreach (var group in m_Services.Values)
            {
                foreach (var value in group.Values)
                {
                    if (value.IsArea(areaId))
                        yield return value;
                }
            }
        }

        /// <summary>
        /// 通过类型获取匹配服
        /// </summary>
        /// <param name="type">服务类型</param>
        public Dictionary<int, PlayServiceConfig> GetServices(int type)
        {
            // Returns the group's own Datas dictionary, keyed by config Id, or null for an unknown
            // type.
            if (!m_Services.TryGetValue(type, out var group))
            {
                return null;
            }

            return group.Datas;
        }

        /// <summary>
        /// 获取类型的所有key
        /// </summary>
        /// <param name="type">服务类型</param>
        public ICollection<int> GetServiceKeys(int type)
        {
            // Null for an unknown type, unlike GetAreaServices, which yields an empty sequence.
            if (!m_Services.TryGetValue(type, out var group))
            {
                return null;
            }

            return group.Keys;
        }

        /// <summary>
        /// 获取类型的所有value
        /// </summary>
        /// <param name="type">服务类型</param>
        public ICollection<PlayServiceConfig> GetServiceValues(int type)
        {
            // Null for an unknown type; otherwise the group's live value collection.
            if (!m_Services.TryGetValue(type, out var group))
            {
                return null;
            }

            return group.Values;
        }

        /// <summary>
        /// 服务器组
        /// </summary>
        public class Group
        {
            public readonly int Service;
            /// <summary>
            /// Dists already claimed by any config in this group. A config takes a dist only when
            /// adding it here succeeds, so configs built earlier win any overlap.
            /// </summary>
            public readonly HashSet<int> Dists;
            /// <summary>
            /// Configs of this service keyed by Id; the Count of this map drives the numbering of
            /// the next config.
            /// </summary>
            public readonly Dictionary<int, PlayServiceConfig> Datas = new Dictionary<int, PlayServiceConfig>();
            public int Count
            {
                get { return Datas.Count; }
            }
            public ICollection<int> Keys
            {
                get { return Datas.Keys; }
            }
            public ICollection<PlayServiceConfig> Values
            {
                get { return Datas.Values; }
            }

            public Group(int type)
            {
                Service = type;
                Dists = new HashSet<int>(GameServerConfigCategory.Instance.Count);
            }

            public void Add(DData data)
            {
                // The config reads Count and claims dists during construction, so it must be built
                // before it is added to Datas. Otherwise its No would be off by one.
                PlayServiceConfig config = new PlayServiceConfig(this, data);
                Datas.Add(config.Id, config);
            }

            public PlayServiceConfig Get(int id)
            {
                if (Datas.TryGetValue(id, out var result))
                {
                    return result;
                }

                return default;
            }

            /// <summary>
            /// 获取对应的区服
            /// </summary>
            /// <param name="distId">区服Id</param>
            public PlayServiceConfig GetDist(int distId)
            {
                // A linear scan that returns the first config whose Dists contains distId, or null
                // if none does.
                foreach (var data in Values)
                {
                    if (data.IsDistJoin(distId))
                        return data;
                }

                return default;
            }
        }
    }
}
