/*
 * Registers ThemeRemnantTaskConfig rows from Theme/ThemeRemnantTaskConfig under
 * ThemeTaskConfigCategory and publishes the loaded category through Instance.
 */
using ETModel;
using System;
namespace ETHotfix
{
    [Config(-1073741568)]
    public class ThemeRemnantTaskConfigCategory : ThemeTaskConfigCategory
    {
        public static ThemeRemnantTaskConfigCategory Instance;

        public override Type ConfigType => typeof(ThemeRemnantTaskConfig);

        public override string ConfigFile => "Theme/ThemeRemnantTaskConfig";

        public override void EndInit()
        {
            base.EndInit();
            // The assignment follows base.EndInit, so base finalization completes before Instance
            // points here.
            Instance = this;
        }
    }
}
