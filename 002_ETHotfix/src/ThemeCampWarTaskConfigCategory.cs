/*
 * Registers a ThemeTaskConfigCategory that loads ThemeCampWarTaskConfig rows from
 * "CampWar/ThemeCampWarTaskConfig" rather than the Theme folder. It sets the static Instance once
 * base.EndInit has finished.
 */
using System;
using ETModel;

namespace ETHotfix
{
	#region 配置文件[ThemeCampWarTaskConfig]实体相关定义
	//[ThemeCampWarTaskConfigCategory]
	[Config(-1073741568)]
	public class ThemeCampWarTaskConfigCategory : ThemeTaskConfigCategory
	{
		public static ThemeCampWarTaskConfigCategory Instance;

		public override System.Type ConfigType{get { return typeof (ThemeCampWarTaskConfig);}}
		public override string ConfigFile{get{ return "CampWar/ThemeCampWarTaskConfig";}}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
	#endregion
}
