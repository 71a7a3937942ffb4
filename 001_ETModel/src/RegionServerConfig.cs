/*
 * Holds region-server configs and groups them by their "Group" value. The category's Initialize
 * buckets every loaded config by Group before publishing Instance. Each config's Bind then uses
 * those buckets to decide whether it is its group's master, meaning the first config bucketed for
 * that Group, so Bind depends on Initialize having run. OnInitialized reads Group and adds a redis
 * entry when none is keyed "Region", and Validate rejects a config that still lacks one.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    public class RegionServerConfigCategory : AServerConfigCategory<RegionServerConfig>
    {
        public static RegionServerConfigCategory Instance;

        /// <summary>
        /// 大区组
        /// </summary>
        private readonly Dictionary<int, List<RegionServerConfig>> m_Groups = new Dictionary<int, List<RegionServerConfig>>();

        public override AppType AppType
        {
            get { return AppType.RegionServer; }
        }

        public override void Initialize()
        {
            base.Initialize();

            foreach (var value in m_Values)
            {
                // Buckets follow m_Values enumeration order, and that order decides which config
                // is master.
                CollectionHelper.Add(m_Groups, value.Group, value);
            }

            Instance = this;
        }

        /// <summary>
        /// 通过分组获取主大区
        /// </summary>
        /// <param name="group">大区分组</param>
        public RegionServerConfig GetMaster(int group)
        {
            if (m_Groups.TryGetValue(group, out var configs))
            {
                // The first config bucketed into the group is its master; an unknown group falls
                // back to Default.
                return configs[0];
            }

            return Default;
        }

        /// <summary>
        /// 通过分组获取大区
        /// </summary>
        /// <param name="group">大区分组</param>
        public List<RegionServerConfig> GetConfigs(int group)
        {
            if (m_Groups.TryGetValue(group, out var configs))
            {
                return configs;
            }

            // Null for a group with no configs.
            return default;
        }
    }

    public class RegionServerConfig : AServerConfig
    {
        protected bool m_IsMaster;

        public override RegionServerConfig RegionServer
        {
            get { return this; }
        }

        public int Group { get; protected set; }

        public override bool IsMaster
        {
            get { return m_IsMaster; }
        }

        protected override void OnInitialized()
        {
            // A config with no "Group" field belongs to group 0.
            Group = DB.QueryInt("Group", 0);

            // 自动生成Region的redis
            if (!Redis.ContainsKey("Region"))
            {
                // The redis entry is looked up by this config's AppId and added under that entry's
                // own Type as the key.
                var regionRedis = SingleComponent<ServerConfigComponent>.Instance.GetRedis(AppId);
                if (regionRedis != null)
                {
                    Redis.Add(regionRedis.Type, regionRedis);
                }
            }
        }

        public override void Bind()
        {
            base.Bind();

            // Reference comparison, so only the very config listed first in its group's bucket is
            // master.
            m_IsMaster = GetCategory<RegionServerConfigCategory>().GetMaster(Group) == this;
            // An explicit "AppBattle" id is tried first; if it resolves to nothing, a battle
            // server is selected by this region's Id.
            BattleServer = BattleServerConfigCategory.Instance.Get(DB.QueryInt("AppBattle", 0));

            if (BattleServer == null)
            {
                BattleServer = BattleServerConfigCategory.Instance.Select(Id);
            }
        }

        /// <summary>
        /// 获取主大区
        /// </summary>
        public RegionServerConfig GetMaster()
        {
            return GetCategory<RegionServerConfigCategory>().GetMaster(Group);
        }

        /// <summary>
        /// 获取大区
        /// </summary>
        public List<RegionServerConfig> GetMembers()
        {
            return GetCategory<RegionServerConfigCategory>().GetConfigs(Group);
        }

        /// <summary>
        /// 验证数据
        /// </summary>
        public override void Validate()
        {
            // Runs after OnInitialized, so a "Region" redis added automatically there also
            // satisfies this check.
            if (!Redis.ContainsKey("Region"))
            {
                throw new ArgumentException($"{AppType}({Id}) not config redis {"Region"}, please add {AppId} of type {"Region"} in {nameof(RedisConfig)}");
            }
        }
    }
}
