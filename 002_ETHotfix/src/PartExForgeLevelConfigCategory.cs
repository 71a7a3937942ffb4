/*
 * Loads forge level rows keyed by level, caches each row's weight sum on initialization, and
 * validates the table. Validate logs problems rather than stopping the load, and its sum check
 * reads the totals cached in OnInitialized.
 */
using System;
using ETModel;

namespace ETHotfix
{
    [Config(AppType.AllServer | AppType.Client)]
    public class PartExForgeLevelConfigCategory : ACategory<PartExForgeLevelConfig>
    {
        public static PartExForgeLevelConfigCategory Instance;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // 铸造等级权重每次读取配置时预计算一次，运行时直接使用缓存总和。
            foreach (PartExForgeLevelConfig config in dict.Values)
            {
                config.InitializeLevelWeights();
            }
        }

        public override void Validate()
        {
            base.Validate();

            // Forge levels must be contiguous from 1 to MaxId.
            for (int i = 1; i <= MaxId; i++)
            {
                if (!Contains(i))
                {
                    Log.Error($"{ConfigType.Name}缺少连续等级配置：{i}");
                }
            }

            foreach (PartExForgeLevelConfig config in dict.Values)
            {
                if (config.Id <= 0)
                {
                    Log.Error($"{ConfigType.Name}配置了非法的铸造机等级：{config.Id}");
                }

                // ForgeExp must be positive on every level. NeedExp may be 0 only on the top
                // level, which the next check enforces.
                if (config.NeedExp < 0 || config.ForgeExp <= 0)
                {
                    Log.Error($"{ConfigType.Name}({config.Id})经验配置非法：NeedExp={config.NeedExp}, ForgeExp={config.ForgeExp}");
                }

                if (config.Id < MaxId && config.NeedExp <= 0)
                {
                    Log.Error($"{ConfigType.Name}({config.Id})不是最高等级，NeedExp必须大于0");
                }

                int expectedWeightCount = config.MaxPartLevel - config.MinPartLevel + 1;
                // The weight count is only checked when the range itself is valid. For example,
                // MinPartLevel 2 and MaxPartLevel 4 require exactly 3 weights.
                if (config.MinPartLevel <= 0 || config.MaxPartLevel < config.MinPartLevel)
                {
                    Log.Error($"{ConfigType.Name}({config.Id})组件等级区间非法：{config.MinPartLevel}-{config.MaxPartLevel}");
                }
                else if (config.LevelWeights == null || config.LevelWeights.Length != expectedWeightCount)
                {
                    int count = config.LevelWeights?.Length ?? 0;
                    Log.Error($"{ConfigType.Name}({config.Id})等级权重数量错误：需要{expectedWeightCount}个，实际{count}个");
                }

                if (config.LevelWeights != null)
                {
                    foreach (int weight in config.LevelWeights)
                    {
                        if (weight < 0)
                        {
                            Log.Error($"{ConfigType.Name}({config.Id})存在负数等级权重：{weight}");
                        }
                    }
                }

                // A row whose weights are all 0 or negative sums to 0 and is reported here;
                // SelectPartLevel returns 0 for such a row.
                if (config.TotalLevelWeight <= 0)
                {
                    Log.Error($"{ConfigType.Name}({config.Id})等级权重总和必须大于0");
                }
            }
        }

        // 获取指定铸造机等级的等级配置（id必须大于0，否则返回null）
        public PartExForgeLevelConfig GetLevelConfig(int forgeLevel)
        {
            if (forgeLevel <= 0)
            {
                return null;
            }

            return Get(forgeLevel);
        }

        // 获取下一铸造机等级的等级配置
        public PartExForgeLevelConfig GetNextLevelConfig(int forgeLevel)
        {
            // Asks for forgeLevel + 1, so level 0 yields level 1's row.
            return GetLevelConfig(forgeLevel + 1);
        }

        public override Type ConfigType { get { return typeof(PartExForgeLevelConfig); } }
        public override string ConfigFile { get { return @"Unit/PartExForgeLevelConfig"; } }

        public override void EndInit()
        {
            // Instance is set only after the base load finishes. The base attribute category's
            // Validate reads it, so that check depends on this having run.
            base.EndInit();
            Instance = this;
        }
    }
}
