/*
 * Loads artisan level rows keyed by level, then prepares and checks them. OnInitialized caches
 * each row's quality weight sum. Validate logs every inconsistency without stopping the load, and
 * its sum check reads those cached totals.
 */
using System;
using ETModel;

namespace ETHotfix
{
    [Config(AppType.AllServer | AppType.Client)]
    public class PartExArtisanLevelConfigCategory : ACategory<PartExArtisanLevelConfig>
    {
        public static PartExArtisanLevelConfigCategory Instance;

        /// <summary>
        /// Number of quality weights each level must have. The base attribute config also uses it
        /// to bound quality indexes.
        /// </summary>
        public const int QualityCount = 9;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // 品质权重在配置加载后预计算一次，运行时抽取时直接使用加权总和。
            foreach (PartExArtisanLevelConfig config in dict.Values)
            {
                config.InitializeQualityWeights();
            }
        }

        public override void Validate()
        {
            base.Validate();

            // Levels must run from 1 to MaxId without gaps, so with MaxId 5 a missing level 3 is
            // reported.
            for (int i = 1; i <= MaxId; i++)
            {
                if (!Contains(i))
                {
                    Log.Error($"{ConfigType.Name}缺少连续等级配置：{i}");
                }
            }

            foreach (var config in dict.Values)
            {
                if (config.Id <= 0)
                {
                    Log.Error($"{ConfigType.Name}配置了非法的工匠等级：{config.Id}");
                }

                if (config.NeedEssence < 0 || config.UpgradeSeconds < 0)
                {
                    Log.Error($"{ConfigType.Name}({config.Id})升级配置存在负数：NeedEssence={config.NeedEssence}, UpgradeSeconds={config.UpgradeSeconds}");
                }

                // Only the top level may need 0 essence; every lower level must cost something to
                // leave.
                if (config.Id < MaxId && config.NeedEssence <= 0)
                {
                    Log.Error($"{ConfigType.Name}({config.Id})不是最高等级，NeedEssence必须大于0");
                }

                // Logs a wrong count, but the negative check below still runs over whatever array
                // exists.
                if (config.QualityWeights == null || config.QualityWeights.Length != QualityCount)
                {
                    int count = config.QualityWeights?.Length ?? 0;
                    Log.Error($"{ConfigType.Name}({config.Id})品质权重数量错误：需要{QualityCount}个，实际{count}个");
                }

                if (config.QualityWeights != null)
                {
                    foreach (int weight in config.QualityWeights)
                    {
                        if (weight < 0)
                        {
                            Log.Error($"{ConfigType.Name}({config.Id})存在负数品质权重：{weight}");
                        }
                    }
                }

                if (config.TotalQualityWeight <= 0)
                {
                    Log.Error($"{ConfigType.Name}({config.Id})品质权重总和必须大于0");
                }
            }
        }

        // 获取指定工匠等级的等级配置
        public PartExArtisanLevelConfig GetLevelConfig(int artisanLevel)
        {
            // Levels 0 and below return null without a lookup.
            if (artisanLevel <= 0)
            {
                return null;
            }

            return Get(artisanLevel);
        }

        // 获取下一工匠等级的等级配置
        public PartExArtisanLevelConfig GetNextLevelConfig(int artisanLevel)
        {
            // Asks for artisanLevel + 1, so level 0 yields level 1's row.
            return GetLevelConfig(artisanLevel + 1);
        }

        public override Type ConfigType { get { return typeof(PartExArtisanLevelConfig); } }
        public override string ConfigFile { get { return @"Unit/PartExArtisanLevelConfig"; } }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
