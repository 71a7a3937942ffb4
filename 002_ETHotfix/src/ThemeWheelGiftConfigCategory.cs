/*
 * Binds the "Theme/ThemeWheelGiftConfig" table to the ThemeWheelGiftConfig row type, and sets the
 * static Instance once base EndInit has run.
 */
using System;
using ETModel;
namespace ETHotfix
{
	[ConfigAttribute(-1073741568)]
	public class ThemeWheelGiftConfigCategory : ThemeConfigCategory
	{
		
		public static ThemeWheelGiftConfigCategory Instance;
	
		public override Type ConfigType => typeof(ThemeWheelGiftConfig);
		
		public override string ConfigFile => "Theme/ThemeWheelGiftConfig";
		
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
