/*
 * Loads base attribute rows keyed by part level and validates them, both alone and against the
 * forge level table. Validate needs PartExForgeLevelConfigCategory.Instance to be set already,
 * because it checks that every part level a forge level can produce has a row here.
 */
using System;
using ETModel;

namespace ETHotfix
{
    [Config(AppType.AllServer | AppType.Client)]
    public class PartExBaseAttrConfigCategory : ACategory<PartExBaseAttrConfig>
    {
        private const int QualityCount = 9;

        public static PartExBaseAttrConfigCategory Instance;

        public override void Validate()
        {
            base.Validate();

            // Part levels must be contiguous from 1 to MaxId.
            for (int i = 1; i <= MaxId; i++)
            {
                if (!Contains(i))
                {
                    Log.Error($"{ConfigType.Name}缺少连续组件等级配置：{i}");
                }
            }

            foreach (PartExBaseAttrConfig config in dict.Values)
            {
                if (config.Id <= 0)
                {
                    Log.Error($"{ConfigType.Name}配置了非法组件等级：{config.Id}");
                }

                ValidateRange(config, "AttackMin", config.AttackMin, "AttackMax", config.AttackMax);
                ValidateRange(config, "DefenseMin", config.DefenseMin, "DefenseMax", config.DefenseMax);
                ValidateRange(config, "HpMin", config.HpMin, "HpMax", config.HpMax);
            }

            foreach (PartExForgeLevelConfig forgeConfig in PartExForgeLevelConfigCategory.Instance.Values)
            {
                // Only levels with a positive weight are checked. With MinPartLevel 3 and weights
                // [0, 5, 5], levels 4 and 5 must exist here, while level 3 may be absent.
                for (int i = 0; forgeConfig.LevelWeights != null && i < forgeConfig.LevelWeights.Length; i++)
                {
                    if (forgeConfig.LevelWeights[i] <= 0)
                    {
                        continue;
                    }

                    int partLevel = forgeConfig.MinPartLevel + i;
                    if (!Contains(partLevel))
                    {
                        Log.Error($"{PartExForgeLevelConfigCategory.Instance.ConfigType.Name}({forgeConfig.Id})可生成{partLevel}级组件，但{ConfigType.Name}未配置该等级");
                    }
                }
            }
        }

        /// <summary>
        /// Logs a count mismatch once and returns, so the per-quality loop never indexes a null or
        /// short array. Otherwise each quality needs a min of at least 0 and a max no lower than
        /// its min.
        /// </summary>
        private void ValidateRange(PartExBaseAttrConfig config, string minName, Fix64[] minValues, string maxName, Fix64[] maxValues)
        {
            int minCount = minValues?.Length ?? 0;
            int maxCount = maxValues?.Length ?? 0;
            if (minCount != QualityCount || maxCount != QualityCount)
            {
                Log.Error($"{ConfigType.Name}({config.Id}){minName}/{maxName}必须各配置{QualityCount}个品质数值，当前为{minCount}/{maxCount}个");
                return;
            }

            for (int i = 0; i < QualityCount; i++)
            {
                if (minValues[i] < Fix64.zero || maxValues[i] < minValues[i])
                {
                    Log.Error($"{ConfigType.Name}({config.Id})品质{i + 1}的{minName}/{maxName}区间非法：{minValues[i]}-{maxValues[i]}");
                }
            }
        }

        // 按组件等级获取基础属性配置
        public PartExBaseAttrConfig GetLevelConfig(int partLevel)
        {
            // Part levels 0 and below return null without a lookup.
            if (partLevel <= 0)
            {
                return null;
            }

            return Get(partLevel);
        }

        public override Type ConfigType { get { return typeof(PartExBaseAttrConfig); } }
        public override string ConfigFile { get { return @"Unit/PartExBaseAttrConfig"; } }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
