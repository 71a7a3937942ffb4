/*
 * Maps ThemeRegionSurveyTaskConfig rows to Theme/ThemeRegionSurveyTaskConfig through ACategory and
 * exposes the loaded category through the static Instance.
 */
using ETModel;
using System;
namespace ETHotfix
{
    [Config(-1073741568)]
    public class ThemeRegionSurveyTaskConfigCategory: ACategory<ThemeRegionSurveyTaskConfig>
    {
        public static ThemeRegionSurveyTaskConfigCategory Instance;

        public override Type ConfigType => typeof(ThemeRegionSurveyTaskConfig);

        public override string ConfigFile => "Theme/ThemeRegionSurveyTaskConfig";

        public override void EndInit()
        {
            base.EndInit();
            // Set after base.EndInit, so Instance is published only once base finalization has
            // completed.
            Instance = this;
        }
    }
}
