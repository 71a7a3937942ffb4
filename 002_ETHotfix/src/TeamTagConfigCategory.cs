/*
 * Registers the category that loads the "TeamTagConfig" table as TeamTagConfig rows. It publishes
 * itself as the static Instance after base.EndInit, with no folder prefix in its path.
 */
using System;
using ETModel;

namespace ETHotfix
{
	#region 配置文件[TeamTagConfig]实体相关定义
	//[TeamTagConfigCategory]
	[Config(-1073741568)]
	public class TeamTagConfigCategory : ACategory<TeamTagConfig>
	{
		public static TeamTagConfigCategory Instance;

		public override System.Type ConfigType{get { return typeof (TeamTagConfig);}}
		public override string ConfigFile{get{ return "TeamTagConfig";}}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
	#endregion
}
