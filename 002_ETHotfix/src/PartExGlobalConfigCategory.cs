/*
 * Checks and serves the single global row of the part refining table. After loading, EndInit
 * publishes the category through the static Instance. Validate checks the row count, the items the
 * row names in ItemConfigCategory and its positive amounts. When auto forging is enabled, it also
 * checks those settings against PartExForgeLevelConfigCategory and the enabled rows of
 * PartExRefineAttrConfigCategory. Problems go to Log.Error instead of being thrown, so checking
 * carries on after a failure. GetArtisanAccelerateDiamond turns the time left on a forge into a
 * diamond cost using the row's seconds-per-diamond rate.
 */
using System;
using ETModel;

namespace ETHotfix
{
    [Config(-1073741568)]
    public class PartExGlobalConfigCategory : ACategory<PartExGlobalConfig>
    {
        /// <summary>
        /// 零件洗练唯一全局配置模板行ID。
        /// </summary>
        public const int GlobalConfigId = 1;

        /// <summary>
        /// 分解返还的日版精华道具ID。
        /// </summary>
        public const int DismantleEssenceItemId = 2147;

        /// <summary>
        /// Set by EndInit and null until this category has finished loading, so any caller of
        /// Instance depends on load order.
        /// </summary>
        public static PartExGlobalConfigCategory Instance;

        public override void Validate()
        {
            base.Validate();

            // Only logs: a table with extra rows still has row 1 checked below if that row exists.
            if (Count != 1 || !Contains(GlobalConfigId))
            {
                Log.Error($"{nameof(PartExGlobalConfig)}必须且只能配置一行，且Id固定为{GlobalConfigId}，当前行数：{Count}");
            }

            PartExGlobalConfig config = GetGlobalConfig();
            // Without row 1 the field checks below have nothing to read, so validation stops here.
            if (config == null)
            {
                return;
            }

            if (ItemConfigCategory.Instance.Get(config.ForgeCostItemId) == null)
            {
                Log.Error($"{nameof(PartExGlobalConfig)}配置了不存在的铸造消耗道具：{config.ForgeCostItemId}");
            }

            if (ItemConfigCategory.Instance.Get(DismantleEssenceItemId) == null)
            {
                Log.Error($"{nameof(PartExGlobalConfig)}分解返还的日版精华道具不存在：{DismantleEssenceItemId}");
            }

            if (config.ForgeCostNum <= 0)
            {
                Log.Error($"{nameof(PartExGlobalConfig)}单次铸造消耗必须大于0：{config.ForgeCostNum}");
            }

            if (config.AccelerateSecondsPerDiamond <= 0)
            {
                Log.Error($"{nameof(PartExGlobalConfig)}每颗钻石的加速秒数必须大于0：{config.AccelerateSecondsPerDiamond}");
            }

            ValidateAutoForge(config);
        }

        public PartExGlobalConfig GetGlobalConfig()
        {
            return Get(GlobalConfigId);
        }

        /// <summary>
        /// 按配置表计算铸造加速钻石。
        /// </summary>
        public int GetArtisanAccelerateDiamond(long finishTime, long now)
        {
            PartExGlobalConfig config = GetGlobalConfig();
            // Returns 0 when the row is missing, when the rate is not positive (this also keeps
            // the division below from dividing by zero), or when the forge has already finished.
            if (config == null || config.AccelerateSecondsPerDiamond <= 0 || finishTime <= now)
            {
                return 0;
            }

            long remainSeconds = finishTime - now;
            // Ceiling division, so any started block costs a whole diamond: 125 s left at 60 s per
            // diamond gives (125 + 59) / 60 = 3.
            long diamond = (remainSeconds + config.AccelerateSecondsPerDiamond - 1) / config.AccelerateSecondsPerDiamond;
            // Clamps to int.MaxValue because a very distant finish time can need more diamonds
            // than an int holds.
            return diamond > int.MaxValue ? int.MaxValue : (int)diamond;
        }

        private void ValidateAutoForge(PartExGlobalConfig config)
        {
            // All auto forge settings are ignored while the feature is off.
            if (!config.EnableAutoForge)
            {
                return;
            }

            if (config.AutoForgeUnlockLevel <= 0
                || PartExForgeLevelConfigCategory.Instance.GetLevelConfig(config.AutoForgeUnlockLevel) == null)
            {
                Log.Error($"{nameof(PartExGlobalConfig)}自动铸造开放等级不存在：{config.AutoForgeUnlockLevel}");
            }

            int[] autoForgeCounts = config.AutoForgeCounts;
            if (autoForgeCounts == null || autoForgeCounts.Length < 1)
            {
                Log.Error($"{nameof(PartExGlobalConfig)}启用自动铸造时必须配置可选次数");
            }
            else
            {
                // Starting from 0 makes the first count prove it is positive too: {1, 5, 10}
                // passes, {0, 3} fails at 0 and {5, 5} fails at the second 5.
                int previousCount = 0;
                foreach (int count in autoForgeCounts)
                {
                    if (count <= previousCount)
                    {
                        Log.Error($"{nameof(PartExGlobalConfig)}自动铸造次数必须为严格递增的正整数：{string.Join(",", autoForgeCounts)}");
                        // Stops at the first bad entry so the list is logged only once.
                        break;
                    }
                    previousCount = count;
                }
            }

            int configuredAttrCount = 0;
            // Reads the attribute category's Instance, which is null until that category's EndInit
            // has run.
            foreach (PartExRefineAttrConfig refineAttr in PartExRefineAttrConfigCategory.Instance.Values)
            {
                if (!refineAttr.Disable)
                {
                    configuredAttrCount++;
                }
            }

            // The limit must lie between 1 and the number of enabled attribute rows; with 6
            // enabled rows, a limit of 7 is rejected.
            if (config.AutoForgeAttrLimit <= 0 || config.AutoForgeAttrLimit > configuredAttrCount)
            {
                Log.Error($"{nameof(PartExGlobalConfig)}自动筛选属性上限必须在1至{configuredAttrCount}之间：{config.AutoForgeAttrLimit}");
            }

            if (config.AutoTaskTimeoutSeconds <= 0)
            {
                Log.Error($"{nameof(PartExGlobalConfig)}自动任务超时时间必须大于0：{config.AutoTaskTimeoutSeconds}");
            }
        }

        public override Type ConfigType
        {
            get
            {
                return typeof(PartExGlobalConfig);
            }
        }

        public override string ConfigFile
        {
            get
            {
                return "Unit/PartExGlobalConfig";
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            // Assigned only after base.EndInit returns, so Instance is not exposed before the base
            // loading step completes.
            Instance = this;
        }
    }
}
