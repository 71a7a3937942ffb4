/*
 * Binds ThemeRegionSurveyAreaConfig rows to Theme/ThemeRegionSurveyAreaConfig through the generic
 * ACategory base and publishes the loaded category through the static Instance.
 */
using ETModel;
using System;
namespace ETHotfix
{
    [Config(-1073741568)]
    public class ThemeRegionSurveyAreaConfigCategory: ACategory<ThemeRegionSurveyAreaConfig>
    {
        public static ThemeRegionSurveyAreaConfigCategory Instance;

        public override Type ConfigType => typeof(ThemeRegionSurveyAreaConfig);

        public override string ConfigFile => "Theme/ThemeRegionSurveyAreaConfig";

        public override void EndInit()
        {
            base.EndInit();
            // Instance is set only after base.EndInit, so base finalization finishes before the
            // category is published.
            Instance = this;
        }
    }
}
