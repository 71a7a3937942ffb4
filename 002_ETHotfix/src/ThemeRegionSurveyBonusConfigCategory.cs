/*
 * Maps ThemeRegionSurveyBonusConfig rows to Theme/ThemeRegionSurveyBonusConfig through ACategory
 * and exposes the loaded category through the static Instance.
 */
using ETModel;
using System;
namespace ETHotfix
{
    [Config(-1073741568)]
    public class ThemeRegionSurveyBonusConfigCategory: ACategory<ThemeRegionSurveyBonusConfig>
    {
        public static ThemeRegionSurveyBonusConfigCategory Instance;

        public override Type ConfigType => typeof(ThemeRegionSurveyBonusConfig);

        public override string ConfigFile => "Theme/ThemeRegionSurveyBonusConfig";

        public override void EndInit()
        {
            base.EndInit();
            // The assignment comes after base.EndInit, so Instance is set only once base
            // finalization has completed.
            Instance = this;
        }
    }
}
