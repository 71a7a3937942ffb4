/*
 * Binds the file Theme/ThemeDisplayChapterConfig_4020 to its row type and, once loaded, publishes
 * this category as Instance.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class ThemeDisplayChapterConfig_4020Category : ThemeDisplayBaseChapterConfigCategory
	{
		public static ThemeDisplayChapterConfig_4020Category Instance;

		public override Type ConfigType
		{
			get
			{
				return typeof(ThemeDisplayChapterConfig_4020);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "Theme/ThemeDisplayChapterConfig_4020";
			}
		}
		public override void EndInit()
		{
			// Instance is assigned only after base.EndInit returns.
			base.EndInit();
			Instance = this;
		}
	}
}
