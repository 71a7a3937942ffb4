/*
 * Loads part configs and builds the lookup caches that the query methods read. OnInitialized
 * rebuilds three caches: every UnitId including disabled rows, the first enabled row per UnitId,
 * and the enabled rows ordered by Sort then Id. BuildPool filters that ordered list into the
 * weighted pool for a forge level. Validate logs rule breaks among enabled rows.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [Config(AppType.AllServer | AppType.Client)]
    public class PartExConfigCategory : ACategory<PartExConfig>
    {
        public static PartExConfigCategory Instance;

        /// <summary>
        /// Enabled rows ordered by Sort, with ties broken by Id; BuildPool iterates in this order.
        /// </summary>
        private readonly List<PartExConfig> m_EnabledConfigs = new List<PartExConfig>();
        /// <summary>
        /// First enabled row for each UnitId. Later duplicates are ignored here and reported by
        /// Validate.
        /// </summary>
        private readonly Dictionary<int, PartExConfig> m_UnitConfigs = new Dictionary<int, PartExConfig>();
        /// <summary>
        /// Includes disabled rows, which is what separates IsPartExId from IsPartExUnit.
        /// </summary>
        private readonly HashSet<int> m_AllUnitIds = new HashSet<int>();

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // The caches are cleared before refilling, so a repeated initialization does not keep
            // old rows.
            m_EnabledConfigs.Clear();
            m_UnitConfigs.Clear();
            m_AllUnitIds.Clear();

            foreach (PartExConfig config in dict.Values)
            {
                m_AllUnitIds.Add(config.UnitId);

                if (config.Disable) { continue; }

                m_EnabledConfigs.Add(config);
                if (!m_UnitConfigs.ContainsKey(config.UnitId))
                {
                    m_UnitConfigs.Add(config.UnitId, config);
                }
            }

            // Sort 1 comes before Sort 2, and two rows with Sort 1 are ordered by Id, which gives
            // the pool a fixed order.
            m_EnabledConfigs.Sort((left, right) =>
            {
                int compare = left.Sort.CompareTo(right.Sort);
                if (compare != 0) { return compare; }

                return left.Id.CompareTo(right.Id);
            });
        }

        public override void Validate()
        {
            base.Validate();

            HashSet<int> unitIds = new HashSet<int>();
            foreach (var kv in dict)
            {
                PartExConfig config = kv.Value;
                // Disabled rows are skipped, so a disabled row and an enabled row may share a
                // UnitId without an error.
                if (config.Disable) { continue; }

                if (!unitIds.Add(config.UnitId))
                {
                    Log.Error($"{ConfigType.Name}存在重复的UnitId：{config.UnitId}");
                }

                UnitConfig unitConfig = UnitConfigCategory.Instance.Get(config.UnitId);
                if (unitConfig == null)
                {
                    Log.Error($"{ConfigType.Name}({config.Id})配置了不存在的UnitId：{config.UnitId}");
                }
                else if (!unitConfig.UnitType.IsPart())
                {
                    Log.Error($"{ConfigType.Name}({config.Id})配置的UnitId不是部队、炮塔或装甲：{config.UnitId}/{unitConfig.UnitType}");
                }

                if (config.Sort < 0 || config.UnlockLevel < 0 || config.Weight < 0)
                {
                    Log.Error($"{ConfigType.Name}({config.Id})存在负数配置：Sort={config.Sort}, UnlockLevel={config.UnlockLevel}, Weight={config.Weight}");
                }

                // Pool rows need a positive weight; rows outside the pool may have weight 0.
                if (config.InPool && config.Weight <= 0)
                {
                    Log.Error($"{ConfigType.Name}({config.Id})已进入抽取池，但权重不大于0：{config.Weight}");
                }

                if (config.IsDefault && config.InPool)
                {
                    Log.Error($"{ConfigType.Name}({config.Id})不能同时是默认组件和抽取池组件：{config.UnitId}");
                }
            }
        }

        /// <summary>
        /// Returns the cached list itself, not a copy, so any change the caller makes alters the
        /// shared list.
        /// </summary>
        public List<PartExConfig> GetEnabledConfigs()
        {
            return m_EnabledConfigs;
        }

        public PartExConfig GetByUnitId(int unitId)
        {
            // Yields null for an unknown unit id or one whose rows are all disabled.
            m_UnitConfigs.TryGetValue(unitId, out PartExConfig config);
            return config;
        }

        public bool IsPartExId(int unitId)
        {
            return m_AllUnitIds.Contains(unitId);
        }

        public bool IsPartExUnit(int unitId)
        {
            return m_UnitConfigs.ContainsKey(unitId);
        }

        /// <summary>
        /// True only for an enabled row that is not a default part.
        /// </summary>
        public bool IsPartExNode(int unitId)
        {
            return m_UnitConfigs.TryGetValue(unitId, out PartExConfig config) && !config.IsDefault;
        }

        /// <summary>
        /// Clears both lists and fills them in parallel, so configs[i] has weight weights[i]. A row
        /// enters when it is in the pool, unlocked at or below forgeLevel, and weighted above 0.
        /// For example, rows weighted 10 (unlock 1) and 20 (unlock 3) at forge level 2 give one
        /// entry and a total of 10.
        /// </summary>
        public int BuildPool(int forgeLevel, List<PartExConfig> configs, List<int> weights)
        {
            configs.Clear();
            weights.Clear();

            int totalWeight = 0;
            foreach (PartExConfig config in m_EnabledConfigs)
            {
                if (!config.InPool || config.UnlockLevel > forgeLevel || config.Weight <= 0) { continue; }

                configs.Add(config);
                weights.Add(config.Weight);
                totalWeight += config.Weight;
            }

            return totalWeight;
        }

        public override Type ConfigType { get { return typeof(PartExConfig); } }
        public override string ConfigFile { get { return @"Unit/PartExConfig"; } }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
