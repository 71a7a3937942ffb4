/*
 * Binds the _05 present-draw row type to the table file Theme/ThemePresentDrawConfig_05 and
 * publishes the loaded category through Instance.
 */
using ETModel;
using System;
namespace ETHotfix
{
    [Config(-1073741568)]
    public class ThemePresentDrawConfig_05Category : ThemeConfigCategory
    {
        public static ThemePresentDrawConfig_05Category Instance;

        public override Type ConfigType => typeof(ThemePresentDrawConfig_05);

        public override string ConfigFile => "Theme/ThemePresentDrawConfig_05";

        public override void EndInit()
        {
            base.EndInit();
            // Instance is set only after base.EndInit has run, so base finalization finishes
            // before the category is reachable.
            Instance = this;
        }
    }
}
