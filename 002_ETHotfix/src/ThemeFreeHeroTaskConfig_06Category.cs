/*
 * Registers Theme/ThemeFreeHeroTaskConfig_06 with row type ThemeFreeHeroTaskConfig_06 under the
 * task category base, and sets the static Instance after base.EndInit completes.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class ThemeFreeHeroTaskConfig_06Category: ThemeTaskConfigCategory
	{
		public static ThemeFreeHeroTaskConfig_06Category Instance;
		
		public override Type ConfigType{get{return typeof(ThemeFreeHeroTaskConfig_06);}}
		public override string ConfigFile{get{return "Theme/ThemeFreeHeroTaskConfig_06";}}
		
		
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
