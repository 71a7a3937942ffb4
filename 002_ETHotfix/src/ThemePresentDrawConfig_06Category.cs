/*
 * Maps the _06 present-draw row type to Theme/ThemePresentDrawConfig_06 and exposes the loaded
 * category through the static Instance.
 */
using ETModel;
using System;
namespace ETHotfix
{
    [Config(-1073741568)]
    public class ThemePresentDrawConfig_06Category : ThemeConfigCategory
    {
        public static ThemePresentDrawConfig_06Category Instance;

        public override Type ConfigType => typeof(ThemePresentDrawConfig_06);

        public override string ConfigFile => "Theme/ThemePresentDrawConfig_06";

        public override void EndInit()
        {
            base.EndInit();
            // The assignment comes after base.EndInit, so Instance is published only once base
            // finalization has completed.
            Instance = this;
        }
    }
}
