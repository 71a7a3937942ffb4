/*
 * Maps ThemeRedPacketConfig_3160 rows to Theme/ThemeRedPacketConfig_3160 and publishes the loaded
 * category through Instance.
 */
using ETModel;
using System;
namespace ETHotfix
{
    [Config(-1073741568)]
    public class ThemeRedPacketConfig_3160Category : ThemeConfigCategory
    {
        public static ThemeRedPacketConfig_3160Category Instance;

        public override Type ConfigType => typeof(ThemeRedPacketConfig_3160);

        public override string ConfigFile => "Theme/ThemeRedPacketConfig_3160";

        public override void EndInit()
        {
            base.EndInit();
            // Assigned after base.EndInit, so Instance is reachable only once base finalization
            // has completed.
            Instance = this;
        }
    }
}
