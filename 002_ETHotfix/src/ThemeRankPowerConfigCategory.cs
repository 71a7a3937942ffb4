/*
 * Registers ThemeRankPowerConfig rows from Theme/ThemeRankPowerConfig under
 * RankBonusConfigCategory and publishes the loaded category through Instance.
 */
using ETModel;
using System;

namespace ETHotfix
{
    [Config(1073742080)]
    public class ThemeRankPowerConfigCategory : RankBonusConfigCategory
    {
        public static ThemeRankPowerConfigCategory Instance;

        public override Type ConfigType => typeof(ThemeRankPowerConfig);

        public override string ConfigFile => "Theme/ThemeRankPowerConfig";

        public override void EndInit()
        {
            base.EndInit();
            // Instance is set after base.EndInit, so the category is published only once base
            // finalization has run.
            Instance = this;
        }
    }
}
